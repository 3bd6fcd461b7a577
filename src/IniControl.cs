using System;
using System.IO;
using System.Text;

namespace dravalio.schoolmaster.inicls
{
    public class IniControl
    {
        /// <summary>
        /// The value of key in [section] of the UTF-8 ini file, or "" where the file, the section
        /// or the key is missing. Names are compared without regard to case.
        /// </summary>
        public static string getIni(string file, string section, string key)
        {
            if (!File.Exists(file)) { return ""; }
            string m_section = "";
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                string tem = line.Trim();
                if (tem.StartsWith("[") && tem.EndsWith("]"))
                {
                    m_section = tem.Substring(1, tem.Length - 2).Trim();
                    continue;
                }
                int ret = tem.IndexOf('=');
                if (ret > 0 && m_section.Equals(section, StringComparison.OrdinalIgnoreCase)
                    && tem.Substring(0, ret).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return tem.Substring(ret + 1).Trim();
                }
            }
            return "";
        }
    }
}
