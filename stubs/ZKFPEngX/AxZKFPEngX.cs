// STAND-IN for the fingerprint reader and its ActiveX control (a device that can't be had here).
// It is always "connected". A finger on the reader is the public call PlaceFinger(template),
// where the template is any text that stands for one finger. The control does the real work
// on those templates: it counts the presses of an enrolment, checks that they match, keeps
// template caches and identifies a template in a cache. It captures no image.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace AxZKFPEngXControl
{
    public class IZKFPEngXEvents_OnImageReceivedEvent
    {
        public bool aImageValid;
        public IZKFPEngXEvents_OnImageReceivedEvent(bool aImageValid) { this.aImageValid = aImageValid; }
    }

    public class IZKFPEngXEvents_OnFeatureInfoEvent
    {
        /// <summary>0 = the press was accepted</summary>
        public int aQuality;
        public IZKFPEngXEvents_OnFeatureInfoEvent(int aQuality) { this.aQuality = aQuality; }
    }

    public class IZKFPEngXEvents_OnEnrollEvent
    {
        public bool actionResult;
        public object aTemplate;
        public IZKFPEngXEvents_OnEnrollEvent(bool actionResult, object aTemplate) { this.actionResult = actionResult; this.aTemplate = aTemplate; }
    }

    public class IZKFPEngXEvents_OnCaptureEvent
    {
        public bool actionResult;
        public object aTemplate;
        public IZKFPEngXEvents_OnCaptureEvent(bool actionResult, object aTemplate) { this.actionResult = actionResult; this.aTemplate = aTemplate; }
    }

    public delegate void IZKFPEngXEvents_OnImageReceivedEventHandler(object sender, IZKFPEngXEvents_OnImageReceivedEvent e);
    public delegate void IZKFPEngXEvents_OnFeatureInfoEventHandler(object sender, IZKFPEngXEvents_OnFeatureInfoEvent e);
    public delegate void IZKFPEngXEvents_OnEnrollEventHandler(object sender, IZKFPEngXEvents_OnEnrollEvent e);
    public delegate void IZKFPEngXEvents_OnCaptureEventHandler(object sender, IZKFPEngXEvents_OnCaptureEvent e);

    public class AxZKFPEngX : Control, ISupportInitialize
    {
        private bool engineOn;
        private int nextCacheHandle = 1;
        private readonly Dictionary<int, Dictionary<int, byte[]>> caches = new Dictionary<int, Dictionary<int, byte[]>>();
        private readonly List<string> enrollPresses = new List<string>();
        private string lastTemplate = "";

        public event IZKFPEngXEvents_OnImageReceivedEventHandler OnImageReceived;
        public event IZKFPEngXEvents_OnFeatureInfoEventHandler OnFeatureInfo;
        public event IZKFPEngXEvents_OnEnrollEventHandler OnEnroll;
        public event IZKFPEngXEvents_OnCaptureEventHandler OnCapture;

        public AxHost.State OcxState { get; set; }
        public int FakeFunOn { get; set; }
        public string FPEngineVersion { get; set; }
        public int EnrollCount { get; set; } = 3;
        public int EnrollIndex { get; private set; }
        public bool IsRegister { get; private set; }
        public int LowestQuality { get; set; }
        public int LastQuality { get; private set; }
        public int ImageWidth { get { return 0; } }
        public int ImageHeight { get { return 0; } }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>0 = reader connected</summary>
        public int InitEngine()
        {
            engineOn = true;
            // InitEngine always returns 0 here, so the reader always counts as connected; the real
            // control returns a non-zero code when the device or its driver cannot be opened.
            return 0;
        }

        public void EndEngine()
        {
            engineOn = false;
            IsRegister = false;
        }

        public int CreateFPCacheDB()
        {
            caches[nextCacheHandle] = new Dictionary<int, byte[]>();
            return nextCacheHandle++;
        }

        /// <summary>Releases the cache; its handle is no longer valid.</summary>
        public void FreeFPCacheDB(int fpcHandle)
        {
            caches.Remove(fpcHandle);
        }

        /// <summary>Decodes a template string into its binary form.</summary>
        public object DecodeTemplate1(string sTemplate)
        {
            return Encoding.UTF8.GetBytes(sTemplate ?? "");
        }

        public int AddRegTemplateToFPCacheDB(int fpcHandle, int FPID, object pRegTemplate)
        {
            byte[] template = pRegTemplate as byte[];
            if (!caches.ContainsKey(fpcHandle) || template == null || template.Length == 0) return 0;
            caches[fpcHandle][FPID] = template;
            return 1;
        }

        public int AddRegTemplateStrToFPCacheDB(int fpcHandle, int FPID, string aRegTemplateStr)
        {
            return AddRegTemplateToFPCacheDB(fpcHandle, FPID, DecodeTemplate1(aRegTemplateStr));
        }

        public int RemoveRegTemplateFromFPCacheDB(int fpcHandle, int FPID)
        {
            return caches.ContainsKey(fpcHandle) && caches[fpcHandle].Remove(FPID) ? 1 : 0;
        }

        /// <summary>The FPID whose cached template equals the given one, or -1.</summary>
        public int IdentificationInFPCacheDB(int fpcHandle, object pVerTemplate, ref int Score, ref int ProcessedFPNumber)
        {
            byte[] template = pVerTemplate as byte[];
            Dictionary<int, byte[]> cache;
            ProcessedFPNumber = 0;
            if (template == null || !caches.TryGetValue(fpcHandle, out cache)) return -1;
            foreach (KeyValuePair<int, byte[]> item in cache)
            {
                ProcessedFPNumber++;
                // This stub needs byte-for-byte equal templates and then reports a score of 100;
                // the real engine matches two scans of one finger by similarity and returns a
                // graded score.
                if (item.Value.SequenceEqual(template))
                {
                    Score = 100;
                    return item.Key;
                }
            }
            Score = 0;
            return -1;
        }

        public void BeginEnroll()
        {
            enrollPresses.Clear();
            EnrollIndex = EnrollCount + 1;
            IsRegister = true;
        }

        public void CancelEnroll()
        {
            enrollPresses.Clear();
            IsRegister = false;
        }

        /// <summary>The template of the last enrolment or capture.</summary>
        public string GetTemplateAsStringEx(string aFPEngineVersion)
        {
            return lastTemplate;
        }

        /// <summary>
        /// This draws nothing, and ImageWidth and ImageHeight are fixed at 0; the real control
        /// paints the last captured image and reports its size.
        /// </summary>
        public void PrintImageAt(int hdc, int x, int y, int aWidth, int aHeight) { }

        /// <summary>
        /// A finger pressed on the reader; template stands for that finger.
        /// </summary>
        public void PlaceFinger(string template)
        {
            if (!engineOn) return;
            LastQuality = 100;
            if (OnImageReceived != null) OnImageReceived(this, new IZKFPEngXEvents_OnImageReceivedEvent(true));
            if (!IsRegister)
            {
                lastTemplate = template;
                if (OnCapture != null) OnCapture(this, new IZKFPEngXEvents_OnCaptureEvent(true, template));
                return;
            }
            enrollPresses.Add(template);
            EnrollIndex = EnrollCount - enrollPresses.Count + 1;
            if (OnFeatureInfo != null) OnFeatureInfo(this, new IZKFPEngXEvents_OnFeatureInfoEvent(0));
            if (enrollPresses.Count >= EnrollCount)
            {
                IsRegister = false;
                bool same = enrollPresses.All(p => p == enrollPresses[0]);
                lastTemplate = same ? enrollPresses[0] : "";
                enrollPresses.Clear();
                if (OnEnroll != null) OnEnroll(this, new IZKFPEngXEvents_OnEnrollEvent(same, lastTemplate));
            }
        }
    }
}
