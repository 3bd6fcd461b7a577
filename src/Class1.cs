using System;
using System.Linq;

namespace dravalio.schoolmaster.smhamsu
{
    public class Class1
    {
        /// <summary>
        /// The folder under prt_db\suh_db\grade\ that holds a subject's item files: the subject's
        /// name without the characters that a Windows folder name cannot hold.
        /// </summary>
        public static string filter_subj(string subject, string grade)
        {
            return new string(subject.Where(c => "\\/:*?\"<>|".IndexOf(c) == -1).ToArray());
        }
    }
}
