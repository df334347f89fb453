/*
 * Shows the login dialog for no preset account and opens the user form only when that dialog
 * closes with OK; otherwise the program ends.
 */
using System;
using System.Windows.Forms;
using UserAuthority.FormsStyle2;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            using (frm_LoginComboBox login = new frm_LoginComboBox(""))
            {
                if (login.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
            }
            Application.Run(new frm_User());
        }
    }
}
