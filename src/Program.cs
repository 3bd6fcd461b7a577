/*
 * Starts Form1 as the application's window on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace dravalio.schoolmaster.hf_save_suh_mun_gijun
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
