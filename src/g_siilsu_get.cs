using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace dravalio.schoolmaster.g_siilsu_get
{
    public class Form1 : Form
    {
        /// <summary>
        /// Like Form1(int muu) of hf_save_suh_mun_gijun, this skips InitializeComponent; only the
        /// reading helpers below are used.
        /// </summary>
        public Form1(int muu)
        {

        }

        public string get_fromfile(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        /// <summary>
        /// The text of path where that file exists, else the text of fallback.
        /// </summary>
        public string get_fromfile2(string path, string fallback)
        {
            return get_fromfile(File.Exists(path) ? path : fallback);
        }

        /// <summary>
        /// Database text made fit to stand inside an HWPML CHAR element.
        /// </summary>
        public string get_text(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// One HWPML paragraph a line of text; an empty text gives one empty paragraph.
        /// </summary>
        public string get_tag2(string charShape, string paraShape, string text)
        {
            StringBuilder sb1 = new StringBuilder();
            foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
            {
                sb1.Append("<P ParaShape=\"" + paraShape + "\" Style=\"0\"><TEXT CharShape=\"" + charShape + "\"><CHAR>" + get_text(line) + "</CHAR></TEXT></P>");
            }
            return sb1.ToString();
        }

        public string get_subj_fullname(string subject)
        {
            return hf_save_suh_mun_gijun.Form1.convert_to_12fullname(subject);
        }
    }
}
