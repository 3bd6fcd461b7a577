/*
 * Builds a printable HWPML document, saved with a .hwp extension, from performance-assessment
 * items stored in an Access database. A button click or a public call picks items for each
 * subject, either by item number (save_suh_db) or by term (save_suh_db_all). Each item's row fills
 * text templates from a folder tree under .\prt_db\suh_db, using settings from suh.ini, usd.ini
 * and printhml.ini. Three StringBuilders carry state through the loop: a header, a body and a
 * collected binary-data section. A running image count shifts each item's image ids so they stay
 * unique across items. The header is filled on the first item and the body grows item by item;
 * only after the loop is the header's image list written, the tail appended, and the file saved
 * under .\hwp and opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO;
using System.Diagnostics;

namespace dravalio.schoolmaster.hf_save_suh_mun_gijun
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Jet 4.0 OLE DB connection string for suh_s.mdb, given as a relative path; both save
        /// methods open a single connection from it and run all their queries on it.
        /// </summary>
        private string ConStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=suh_s.mdb";


        public Form1()
        {
            InitializeComponent();
        }

        public Form1(int muu)
        {

        }



        /// <summary>
        /// Prints items for two fixed subjects. The combo box's number chooses which parts are
        /// emitted, and the text box supplies the sheet template suffix. The term is fixed to "1"
        /// and no level labels are given, so the levels come from suh.ini.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // int.Parse throws a FormatException if the editable combo holds anything that is not
            // an integer; the listed items 1 to 3 are the values the save methods act on.
            int joungka = int.Parse(comboBox1.Text);
            List<string> subj_list = new List<string>(1);
            subj_list.Add("과학"); subj_list.Add("국어");
            // With isjundam false, the subject names are used as table names as they stand and the
            // grade comes from usd.ini.
            save_suh_db_all(subj_list, textBox1.Text, "1", "", joungka, false);
        }

        /// <summary>
        /// Convenience overload for one subject and one item number: wraps each in a one-element
        /// list so the list overload does the work.
        /// </summary>
        public void save_suh_db(string subject, string m_tema, string prim, string pgijun, int joung, bool isjundam)
        {

            List<string> list1 = new List<string>(1);
            list1.Add(subject);

            List<string> list2 = new List<string>(1);
            list2.Add(prim);

            save_suh_db(list1, m_tema, list2, pgijun, joung, isjundam);

        }

        /// <summary>
        /// For every pair of subject and item number, looks up that item in the subject's table and
        /// appends its pages. Subjects form the outer loop, so all items of one subject come before
        /// the next. joung 1 emits the criteria table and the sheet, 2 only the table, 3 only the
        /// sheet; any other value emits neither but still collects images. With isjundam, each
        /// subject string carries a one-character grade prefix: "3과학" is the table name, "3" the
        /// grade and "과학" the subject.
        /// </summary>
        public void save_suh_db(List<string> subject, string m_tema, List<string> prim, string pgijun, int joung, bool isjundam)
        {
            // Helper instance whose get_text, get_fromfile, get_fromfile2, get_tag2 and
            // get_subj_fullname calls handle all field conversion, template file reads and
            // subject-name lookups below.
            dravalio.schoolmaster.g_siilsu_get.Form1 read_db = new g_siilsu_get.Form1(1);
            // Default grade from the login section of usd.ini; it is overwritten per subject when
            // isjundam is set.
            string m_hak = inicls.IniControl.getIni(".\\usd.ini", "login", "ayear");

            string m_tem = m_tema;
            bool isnaesum = true;

            string m_gol = "";
            List<string> pgijuns = new List<string>(5);
            // Explicit level labels arrive dash-separated, and their count decides the level
            // layout, e.g. "A-B-C-D" gives m_gol "4" and four labels.
            if (pgijun != "")
            {
                string[] temmm1 = pgijun.Split('-');
                m_gol = temmm1.Length.ToString();
                for (int te = 0; te < temmm1.Length; te++)
                {
                    pgijuns.Add(temmm1[te]);
                }
            }
            else
            {
                // Without labels, the layout digit is the first character of pdan in suh.ini, so
                // pdan must not be empty; the labels come from pgijun split on 'レ'.
                m_gol = inicls.IniControl.getIni(".\\suh.ini", "suhang", "pdan")[0].ToString();
                string[] temmm2 = inicls.IniControl.getIni(".\\suh.ini", "suhang", "pgijun").Split('レ');
                for (int te = 0; te < temmm2.Length; te++)
                {
                    pgijuns.Add(temmm2[te]);
                }
            }
            // The setting holds three 'ロ'-separated parts: the default sheet template suffix; a
            // flag where "1" keeps the content line on sheets; and a 'レ'-separated font list that
            // needs at least seven entries for the header substitutions.
            string[] tem_naeyongs = inicls.IniControl.getIni(".\\suh.ini", "suhang", "tema_nae_mfont").Split('ロ');
            if (m_tem == "")
            {
                m_tem = tem_naeyongs[0];
            }
            if (tem_naeyongs[1] != "1")
            {
                isnaesum = false;
            }
            string[] mfonts = tem_naeyongs[2].Split('レ');



            using OleDbConnection conn12 = new OleDbConnection(ConStr);
            // One connection serves every query of the call and is closed after the loops.
            conn12.Open();

            string db_resource2 = "";
            // Shared fallback folder; item folders lie beneath it, and the closing files tail and
            // tail_image are always read from here.
            string db_resource = ".\\prt_db\\suh_db\\";
            // Page-break paragraph added before each criteria page except the first; its TEXT
            // element is not closed in this string.
            string start_s = "<P ColumnBreak=\"false\" PageBreak=\"true\" ParaShape=\"1\" Style=\"0\"><TEXT CharShape=\"1\">";
            // Complete empty page-break paragraph, used only between sheet-only items that have no
            // chum file.
            string start_s2 = "<P ColumnBreak=\"false\" PageBreak=\"true\" ParaShape=\"1\" Style=\"0\"><TEXT CharShape=\"1\" /></P>";

            // sb1 is the document header, sb2 the body, and sb3 a scratch buffer cleared after
            // each use; sb4 gathers the binary-data entries of every item with images. The
            // capacities are only initial sizes.
            StringBuilder sb1 = new StringBuilder(110000);
            StringBuilder sb2 = new StringBuilder(400000);
            StringBuilder sb3 = new StringBuilder(200000);
            StringBuilder sb4 = new StringBuilder(500000);

            // Count of images taken so far; it offsets each later item's image ids so that ids
            // stay unique in the merged document.
            int gok_num = 0;
            int image_num = 0;
            // Slot 0 is a placeholder so that image_type[n] holds the format of merged image id n,
            // which starts at 1.
            List<string> image_type = new List<string>();
            image_type.Add("jpg");

            string m_subjstr = "";
            int m_prim = 1;
            string r_file_nm = "";
            // File name stem; each finished subject appends "_" and its name.
            string m_gyoka = "수행평가";
            for (int forsub = 0; forsub < subject.Count; forsub++)
            {
                for (int fornum = 0; fornum < prim.Count; fornum++)
                {
                    bool istable = false;
                    image_num = 0;
                    m_subjstr = subject[forsub];
                    m_prim = int.Parse(prim[fornum]);
                    // In isjundam mode, the first character of the subject string is the grade
                    // used in the folder path, the grade label and the sheet.
                    if (isjundam) { m_hak = m_subjstr[0].ToString(); }

                    // The table name is the subject string with ']' doubled inside the brackets;
                    // the item number is an int, so it is inserted as a plain number.
                    string sql_text = "Select sno, sdan, acha, ayung, anae, ayu, asigim, prim, gori, asigiw, dan, junbimul, uii, dan1, dan2, dan3, dan4, dan5, sungchi From [" + m_subjstr.Replace("]", "]]") + "] where prim = " + m_prim + " order by ahak, sno";
                    using OleDbCommand cc1 = new OleDbCommand(sql_text, conn12);
                    using OleDbDataReader suhang_dbtbr1 = cc1.ExecuteReader();
                    // Only the first matching row, by lowest ahak and then sno, is used. The
                    // result of Read is not checked, so the item must exist.
                    suhang_dbtbr1.Read();

                    string m_danwon = read_db.get_text(suhang_dbtbr1[1].ToString());
                    string m_naeyong = read_db.get_text(suhang_dbtbr1[4].ToString());
                    string m_youngyuk = read_db.get_text(suhang_dbtbr1[3].ToString());
                    string m_yuhyung = read_db.get_text(suhang_dbtbr1[5].ToString());
                    string m_daesang = read_db.get_text(suhang_dbtbr1[10].ToString());
                    // Timing label built from two raw columns, month then week: asigim 4 and
                    // asigiw 2 give "4월 2주".
                    string m_daysi = suhang_dbtbr1[6].ToString() + "월 " + suhang_dbtbr1[9].ToString() + "주";
                    string m_junbimul = read_db.get_text(suhang_dbtbr1[11].ToString());
                    string m_uii = suhang_dbtbr1[12].ToString();
                    string m_pyungga = read_db.get_text(suhang_dbtbr1[2].ToString());
                    string m_sjggubn = read_db.get_text(suhang_dbtbr1[13].ToString());
                    string m_sjggubn2 = read_db.get_text(suhang_dbtbr1[14].ToString());
                    string m_sjggubn3 = read_db.get_text(suhang_dbtbr1[15].ToString());
                    string m_sjggubn4 = read_db.get_text(suhang_dbtbr1[16].ToString());
                    string m_sjggubn5 = read_db.get_text(suhang_dbtbr1[17].ToString());


                    // sno names the item's files and must be at least three characters long, since
                    // its first three form the folder path and the first also serves as the term
                    // digit.
                    r_file_nm = suhang_dbtbr1[0].ToString();

                    string m_sungchi = suhang_dbtbr1[18].ToString();
                    // A non-empty achievement text switches to the "tables" template and fills
                    // レ성취기준 later.
                    if (m_sungchi != "") { istable = true; }
                    // The reader is closed before the next iteration opens another one on the same
                    // connection.
                    suhang_dbtbr1.Close();

                    string m_subj2 = "";
                    if (isjundam)
                    {
                        // The folder's subject part comes from filter_subj; in isjundam mode it is
                        // given the subject without its grade prefix, plus that prefix.
                        m_subj2 = smhamsu.Class1.filter_subj(m_subjstr.Substring(1), m_subjstr[0].ToString());
                    }
                    else
                    {
                        m_subj2 = smhamsu.Class1.filter_subj(m_subjstr, m_hak);
                    }

                    // For example, grade "3", folder subject S and sno "1203" give
                    // .\prt_db\suh_db\3\S\1\20\1203_, to which suffixes such as moon, ex, bind or
                    // chum are appended.
                    db_resource2 = ".\\prt_db\\suh_db\\" + m_hak + "\\" + m_subj2 + "\\" + r_file_nm[0] + "\\" + r_file_nm[1] + r_file_nm[2] + "\\" + r_file_nm + "_";
                    // If the item has no moon file, every file of this item, image and example
                    // files included, is taken from the shared folder instead, named by its suffix
                    // alone.
                    if (!File.Exists(db_resource2 + "moon"))
                    {
                        db_resource2 = db_resource;
                    }


                    // The header template and its font placeholders are filled once, on the first
                    // item; printhml.ini must give at least four 'ロ'-separated fonts.
                    if (fornum == 0 && forsub == 0)
                    {
                        sb1.Append(read_db.get_fromfile2(db_resource2 + "pre", db_resource + "pre"));
                        // gfont slots 0, 3 and 2 fill fonts 1, 2, 3 and 5; the sheet font list
                        // fills the rest, e.g. mfonts[4] goes to レ폰트4 and mfonts[6] to レ폰트c.
                        string[] temfonts = inicls.IniControl.getIni(".\\printhml.ini", "gyangsic", "gfont").Split('ロ');
                        sb1.Replace("レ폰트1", temfonts[0]);
                        sb1.Replace("レ폰트2", temfonts[3]);
                        sb1.Replace("レ폰트3", temfonts[2]);
                        sb1.Replace("レ폰트5", temfonts[2]);
                        sb1.Replace("レ폰트4", mfonts[4]);
                        sb1.Replace("レ폰트6", mfonts[3]);
                        sb1.Replace("レ폰트8", mfonts[0]);
                        sb1.Replace("レ폰트9", mfonts[2]);
                        sb1.Replace("レ폰트a", mfonts[1]);
                        sb1.Replace("レ폰트b", mfonts[5]);
                        sb1.Replace("レ폰트c", mfonts[6]);
                    }

                    bool isimage = false;
                    // A bind file marks an item with embedded images; its text is used only to
                    // count them and read their formats.
                    if (File.Exists(db_resource2 + "bind"))
                    {
                        isimage = true;
                        // Splitting on "Format" leaves one leading segment plus one per marker, so
                        // three markers give four segments and image_num 3.
                        string[] mok = read_db.get_fromfile(db_resource2 + "bind").Split(new[] { "Format" }, StringSplitOptions.RemoveEmptyEntries);
                        image_num = mok.Length - 1;
                        for (int spl1 = 1; spl1 < mok.Length; spl1++)
                        {
                            // The format is the three characters starting two past each marker,
                            // e.g. a segment beginning ="png" yields png. Formats are appended in
                            // order, matching the merged ids.
                            image_type.Add(mok[spl1].Substring(2, 3));
                        }

                        // The item's tail file carries its binary data. A fixed 39-character
                        // prefix is cut first. Then everything from </BINDATASTORAGE> through the
                        // end of </HWPML> (8 characters) is removed, keeping the text before the
                        // storage close tag.
                        sb3.Append(read_db.get_fromfile(db_resource2 + "tail"));
                        sb3.Remove(0, 39);
                        int ret1 = sb3.ToString().IndexOf("</BINDATASTORAGE>");
                        int ret2 = sb3.ToString().IndexOf("</HWPML>");
                        sb3.Remove(ret1, ret2 - ret1 + 8);

                        // Later items shift their ids by the number of images already taken.
                        if (gok_num != 0)
                        {
                            // Going from the highest id down keeps a renamed id from being renamed
                            // again. With gok_num 2 and three images, "3" becomes "5", "2" becomes
                            // "4" and "1" becomes "3"; going upward, "1" would become "3" and then
                            // "5". The closing quote in the pattern keeps Id="1" from matching
                            // Id="12".
                            for (int seq = image_num; seq >= 1; seq--)
                            {
                                int n_seq = gok_num + seq;
                                sb3.Replace("Id=\"" + seq + "\"", "Id=\"" + n_seq + "\"");
                            }
                        }
                        // The trimmed entries wait in sb4 until the end, in item order, which
                        // matches the id order in image_type.
                        sb4.Append(sb3);
                        sb3.Remove(0, sb3.Length);
                    }


                    // Criteria-table part, emitted for joung 1 and 2.
                    if (joung == 1 || joung == 2)
                    {
                        if (fornum != 0 || forsub != 0)
                        {
                            sb2.Append(start_s);
                        }

                        if (istable)
                        {
                            sb3.Append(read_db.get_fromfile2(db_resource2 + "tables", db_resource + "tables"));
                        }
                        else
                        {
                            sb3.Append(read_db.get_fromfile2(db_resource2 + "table", db_resource + "table"));
                        }

                        // The assessment number joins the first character of the subject name
                        // (after the grade prefix in isjundam mode) with the first sno character.
                        if (isjundam)
                        {
                            sb3.Replace("レ수행평가기준표", convert_to_12fullname(m_subjstr.Substring(1)) + "과 수행평가 기준안");
                            sb3.Replace("レ평가번호", " " + m_subjstr[1] + "-" + r_file_nm[0] + "-");
                        }
                        else
                        {
                            sb3.Replace("レ수행평가기준표", convert_to_12fullname(m_subjstr) + "과 수행평가 기준안");
                            sb3.Replace("レ평가번호", " " + m_subjstr[0] + "-" + r_file_nm[0] + "-");
                        }

                        // The grade line uses the first sno character as the term number; the
                        // school slot is always cleared.
                        sb3.Replace("レ학년", "- " + m_hak + "학년 " + r_file_nm[0] + "학기 -");
                        sb3.Replace("レ학교", "");
                        sb3.Replace("レ단원명", m_danwon);
                        sb3.Replace("レ평가내용", m_naeyong);
                        sb3.Replace("レ영역", m_youngyuk);
                        sb3.Replace("レ평가유형", m_yuhyung);
                        sb3.Replace("レ대상", m_daesang);
                        sb3.Replace("レ시기", m_daysi);
                        sb3.Replace("レ준비물", m_junbimul);
                        // The caution text goes through get_tag2 with the fixed arguments 18 and
                        // 5, while the other fields use get_text.
                        sb3.Replace("レ유의점", read_db.get_tag2("18", "5", m_uii));
                        if (istable)
                        {
                            sb3.Replace("レ성취기준", read_db.get_text(m_sungchi));
                        }

                        // The criteria grid template is chosen by the level count, e.g. pdan3 for
                        // three levels, before its placeholders are filled.
                        sb3.Replace("レ기준테이블", read_db.get_fromfile2(db_resource2 + "pdan" + m_gol, db_resource + "pdan" + m_gol));
                        // Three levels fill only slots b to d, from dan2 to dan4. Four levels fill
                        // a to d, from dan1 to dan4. Any other count fills all five, from dan1 to
                        // dan5. pgijuns must therefore hold at least as many labels as the branch
                        // reads.
                        if (m_gol == "3")
                        {
                            sb3.Replace("レb", m_sjggubn2);
                            sb3.Replace("レc", m_sjggubn3);
                            sb3.Replace("レd", m_sjggubn4);

                            sb3.Replace("レ수", pgijuns[0]);
                            sb3.Replace("レ우", pgijuns[1]);
                            sb3.Replace("レ미", pgijuns[2]);

                        }
                        else if (m_gol == "4")
                        {
                            sb3.Replace("レa", m_sjggubn);
                            sb3.Replace("レb", m_sjggubn2);
                            sb3.Replace("レc", m_sjggubn3);
                            sb3.Replace("レd", m_sjggubn4);

                            sb3.Replace("レ수", pgijuns[0]);
                            sb3.Replace("レ우", pgijuns[1]);
                            sb3.Replace("レ미", pgijuns[2]);
                            sb3.Replace("レ양", pgijuns[3]);
                        }
                        else
                        {
                            sb3.Replace("レa", m_sjggubn);
                            sb3.Replace("レb", m_sjggubn2);
                            sb3.Replace("レc", m_sjggubn3);
                            sb3.Replace("レd", m_sjggubn4);
                            sb3.Replace("レe", m_sjggubn5);

                            sb3.Replace("レ수", pgijuns[0]);
                            sb3.Replace("レ우", pgijuns[1]);
                            sb3.Replace("レ미", pgijuns[2]);
                            sb3.Replace("レ양", pgijuns[3]);
                            sb3.Replace("レ가", pgijuns[4]);
                        }

                        // The example file is read from the item path only, and its image
                        // references get the same shift as the binary-data ids.
                        string m_temp_exam = read_db.get_fromfile(db_resource2 + "ex");

                        if (isimage && gok_num != 0)
                        {
                            for (int seq = image_num; seq >= 1; seq--)
                            {
                                int n_seq = gok_num + seq;
                                m_temp_exam = m_temp_exam.Replace("BinItem=\"" + seq + "\"", "BinItem=\"" + n_seq + "\"");
                            }
                        }

                        sb3.Replace("レ예시문항", m_temp_exam);

                        sb2.Append(sb3);
                        sb3.Remove(0, sb3.Length);
                    }


                    // Sheet part, emitted for joung 1 and 3: the sam template chosen by the sheet
                    // suffix, then the moon file, then the optional chum file.
                    if (joung == 1 || joung == 3)
                    {
                        sb3.Append(read_db.get_fromfile2(db_resource2 + "sam" + m_tem, db_resource + "sam" + m_tem));
                        // In a sheet-only document, the first item drops everything before its
                        // first <CONTAINER>. The template must contain that tag, or IndexOf gives
                        // -1 and Remove throws.
                        if (joung == 3 && forsub == 0 && fornum == 0)
                        {
                            sb3.Remove(0, sb3.ToString().IndexOf("<CONTAINER>"));
                        }

                        sb3.Replace("レ단원", m_danwon);
                        // With the suh.ini flag set, the content line shows the evaluation column
                        // wrapped in dashes; otherwise it is blank.
                        if (isnaesum)
                        {
                            sb3.Replace("レ내용", read_db.get_text("-" + m_pyungga + "-"));
                        }
                        else
                        {
                            sb3.Replace("レ내용", "");
                        }

                        if (isjundam)
                        {
                            // The sheet shows the full subject name, looked up without the grade
                            // prefix in isjundam mode.
                            sb3.Replace("レ과목", read_db.get_subj_fullname(m_subjstr.Substring(1)));
                        }
                        else
                        {
                            sb3.Replace("レ과목", read_db.get_subj_fullname(m_subjstr));
                        }
                        // The sheet's grade is m_hak, which in isjundam mode is the subject's
                        // prefix character.
                        sb3.Replace("レ년", m_hak);
                        sb2.Append(sb3);
                        sb3.Remove(0, sb3.Length);

                        sb3.Append(read_db.get_fromfile(db_resource2 + "moon"));

                        // The moon file's BinItem references get the same descending shift, so
                        // they keep pointing at this item's images.
                        if (isimage && gok_num != 0)
                        {
                            for (int seq = image_num; seq >= 1; seq--)
                            {
                                int n_seq = gok_num + seq;
                                sb3.Replace("BinItem=\"" + seq + "\"", "BinItem=\"" + n_seq + "\"");
                            }
                        }

                        sb2.Append(sb3);
                        sb3.Remove(0, sb3.Length);

                        // chum is optional and gets the same image shift. When it is absent and
                        // this is not the first item, a sheet-only document appends the empty
                        // page-break paragraph instead.
                        if (File.Exists(db_resource2 + "chum"))
                        {
                            string m_temp_chum = read_db.get_fromfile(db_resource2 + "chum");

                            if (isimage && gok_num != 0)
                            {
                                for (int seq = image_num; seq >= 1; seq--)
                                {
                                    int n_seq = gok_num + seq;
                                    m_temp_chum = m_temp_chum.Replace("BinItem=\"" + seq + "\"", "BinItem=\"" + n_seq + "\"");
                                }
                            }

                            sb2.Append(m_temp_chum);
                        }
                        else
                        {
                            if (fornum != 0 || forsub != 0)
                            {
                                if (joung == 3)
                                { sb2.Append(start_s2); }
                            }
                        }
                    }



                    // The offset grows only after every file of the item has been shifted, so the
                    // item itself used the previous offset.
                    if (isimage)
                    {
                        gok_num += image_num;
                    }
                }
                m_gyoka = m_gyoka + "_" + m_subjstr;
            }

            conn12.Close();

            // With no images, the shared tail ends the document. Otherwise the section and body
            // are closed here, the collected binary data follows, and tail_image ends it.
            if (gok_num == 0)
            {
                sb2.Append(read_db.get_fromfile(db_resource + "tail"));
            }
            else
            {
                sb3.Append("</SECTION></BODY><TAIL><BINDATASTORAGE>");
                sb3.Append(sb4);
                sb3.Append(read_db.get_fromfile(db_resource + "tail_image"));
                sb2.Append(sb3);
            }

            // The header's image-list slot is filled only now, when the total count is known.
            if (gok_num == 0)
            {
                sb1.Replace("レ그림테그", "");
            }
            else
            {
                // For example, two images in png and jpg give Count="2" and BINITEMs 1 and 2 with
                // those formats, read from image_type starting at slot 1.
                string image_s = "<BINDATALIST Count=\"" + gok_num + "\">";

                for (int iii = 1; iii <= gok_num; iii++)
                {
                    image_s += "<BINITEM BinData=\"" + iii + "\" Format=\"" + image_type[iii] + "\" Type=\"Embedding\" />";
                }
                image_s += "</BINDATALIST>";
                sb1.Replace("レ그림테그", image_s);
            }

            sb1.Append(sb2);

            // Subjects 과학 and 국어 give 수행평가_과학_국어.hwp; Trim removes any leading or trailing '_'.
            m_gyoka = m_gyoka.Trim('_') + ".hwp";
            // The file goes into the hwp folder under the current directory, which must exist, and
            // replaces any file of the same name.
            StreamWriter out1 = new StreamWriter(".\\hwp\\" + m_gyoka);
            out1.Write(sb1);
            out1.Close();
            // Hands the written file's path to Process.Start to open it.
            Process.Start(".\\hwp\\" + m_gyoka);

        }

        /// <summary>
        /// Builds the same document as save_suh_db, but takes every item of each subject whose ahak
        /// column equals hakgi, in sno order, instead of chosen item numbers. Items are counted
        /// across subjects, so the header, page breaks and first-page cut follow the first item
        /// overall. If no subject yields a row, it shows a message and writes nothing.
        /// </summary>
        public void save_suh_db_all(List<string> subject, string m_tema, string hakgi, string pgijun, int joung, bool isjundam)
        {
            dravalio.schoolmaster.g_siilsu_get.Form1 read_db = new g_siilsu_get.Form1(1);
            
            string m_hak = inicls.IniControl.getIni(".\\usd.ini", "login", "ayear");

            string m_tem = m_tema;
            bool isnaesum = true;
            
            string m_gol="";
            List<string> pgijuns = new List<string>(5);
            // Level labels, sheet suffix, content flag and fonts are set up exactly as in
            // save_suh_db.
            if (pgijun != "")
            {
                string[] temmm1 = pgijun.Split('-');
                m_gol = temmm1.Length.ToString();
                for (int te = 0; te < temmm1.Length; te++)
                {
                    pgijuns.Add(temmm1[te]);
                }
            }
            else
            {
                m_gol = inicls.IniControl.getIni(".\\suh.ini", "suhang", "pdan")[0].ToString();
                string[] temmm2 = inicls.IniControl.getIni(".\\suh.ini", "suhang", "pgijun").Split('レ');
                for (int te = 0; te < temmm2.Length; te++)
                {
                    pgijuns.Add(temmm2[te]);
                }
            }
            string[] tem_naeyongs = inicls.IniControl.getIni(".\\suh.ini", "suhang", "tema_nae_mfont").Split('ロ');
            if (m_tem == "")
            {
                m_tem = tem_naeyongs[0];
            }
            if (tem_naeyongs[1] != "1")
            {
                isnaesum = false;
            }
            string[] mfonts = tem_naeyongs[2].Split('レ');
            



            string m_gyoka = "수행평가";
            using OleDbConnection conn12 = new OleDbConnection(ConStr);
            conn12.Open();

            string db_resource2 = "";
            string db_resource = ".\\prt_db\\suh_db\\";
            string start_s = "<P ColumnBreak=\"false\" PageBreak=\"true\" ParaShape=\"1\" Style=\"0\"><TEXT CharShape=\"1\">";

            StringBuilder sb1 = new StringBuilder(110000);
            StringBuilder sb2 = new StringBuilder(400000);
            StringBuilder sb3 = new StringBuilder(200000);
            // sb8 holds the example file while its image references are shifted; it is cleared
            // after each criteria page.
            StringBuilder sb8 = new StringBuilder(200000);
            StringBuilder sb4 = new StringBuilder(500000);

            int gok_num = 0;
            int image_num = 0;
            List<string> image_type = new List<string>();
            image_type.Add("jpg");

            string m_subjstr = "";
            string r_file_nm = "";
            // Items emitted so far across all subjects; fornum counts only within the current
            // subject, and both grow at the end of each row.
            int suhang_allcad_num = 0;
            for (int forsub = 0; forsub < subject.Count; forsub++)
            {
                m_subjstr = subject[forsub];
                if (isjundam) { m_hak = m_subjstr[0].ToString(); }
                int fornum = 0;

                // The term is passed as a parameter; OLE DB binds ? markers by position, so the
                // name @ahak plays no part in matching.
                string sql_text = "Select sno, sdan, acha, ayung, anae, ayu, asigim, prim, gori, asigiw, dan, junbimul, uii, dan1, dan2, dan3, dan4, dan5, sungchi From [" + m_subjstr.Replace("]", "]]") + "] where ahak = ? order by ahak, sno";
                using OleDbCommand cc1 = new OleDbCommand(sql_text, conn12);
                // A null term is sent as an empty string.
                cc1.Parameters.AddWithValue("@ahak", hakgi ?? "");
                using OleDbDataReader suhang_dbtbr1 = cc1.ExecuteReader();
                // Every matching row becomes one item; the reader stays open while the row's files
                // are processed and is closed after the last row.
                while (suhang_dbtbr1.Read())
                {
                    bool istable = false;
                    image_num = 0;
                    int m_prim = int.Parse(suhang_dbtbr1[7].ToString());

                    string m_danwon = read_db.get_text(suhang_dbtbr1[1].ToString());
                    string m_naeyong = read_db.get_text(suhang_dbtbr1[4].ToString());
                    string m_youngyuk = read_db.get_text(suhang_dbtbr1[3].ToString());
                    string m_yuhyung = read_db.get_text(suhang_dbtbr1[5].ToString());
                    string m_daesang = read_db.get_text(suhang_dbtbr1[10].ToString());
                    string m_daysi = suhang_dbtbr1[6].ToString() + "월 " + suhang_dbtbr1[9].ToString() + "주";
                    string m_junbimul = read_db.get_text(suhang_dbtbr1[11].ToString());
                    string m_uii = suhang_dbtbr1[12].ToString();
                    string m_pyungga = read_db.get_text(suhang_dbtbr1[2].ToString());
                    string m_sjggubn = read_db.get_text(suhang_dbtbr1[13].ToString());
                    string m_sjggubn2 = read_db.get_text(suhang_dbtbr1[14].ToString());
                    string m_sjggubn3 = read_db.get_text(suhang_dbtbr1[15].ToString());
                    string m_sjggubn4 = read_db.get_text(suhang_dbtbr1[16].ToString());
                    string m_sjggubn5 = read_db.get_text(suhang_dbtbr1[17].ToString());


                    r_file_nm = suhang_dbtbr1[0].ToString();

                    string m_sungchi = suhang_dbtbr1[18].ToString();
                    if (m_sungchi != "") { istable = true; }

                    string m_subj2 = "";
                    if (isjundam)
                    {
                        m_subj2 = smhamsu.Class1.filter_subj(m_subjstr.Substring(1), m_subjstr[0].ToString());
                    }
                    else
                    {
                        m_subj2 = smhamsu.Class1.filter_subj(m_subjstr, m_hak);
                    }

                    // Same path layout as save_suh_db, with the same fallback to the shared folder
                    // when moon is missing.
                    db_resource2 = ".\\prt_db\\suh_db\\" + m_hak + "\\" + m_subj2 + "\\" + r_file_nm[0] + "\\" + r_file_nm[1] + r_file_nm[2] + "\\" + r_file_nm + "_";
                    if (!File.Exists(db_resource2 + "moon"))
                    {
                        db_resource2 = db_resource;
                    }
                    bool isimage = false;

                    // The header is loaded on the first row overall, even when earlier subjects
                    // returned no rows.
                    if (suhang_allcad_num == 0 && fornum == 0)
                    {
                        sb1.Append(read_db.get_fromfile2(db_resource2 + "pre", db_resource + "pre"));
                        string[] temfonts = inicls.IniControl.getIni(".\\printhml.ini", "gyangsic", "gfont").Split('ロ');
                        sb1.Replace("レ폰트1", temfonts[0]);
                        sb1.Replace("レ폰트2", temfonts[3]);
                        sb1.Replace("レ폰트3", temfonts[2]);
                        sb1.Replace("レ폰트5", temfonts[2]);
                        sb1.Replace("レ폰트4", mfonts[4]);
                        sb1.Replace("レ폰트6", mfonts[3]);
                        sb1.Replace("レ폰트8", mfonts[0]);
                        sb1.Replace("レ폰트9", mfonts[2]);
                        sb1.Replace("レ폰트a", mfonts[1]);
                        sb1.Replace("レ폰트b", mfonts[5]);
                        sb1.Replace("レ폰트c", mfonts[6]);
                    }

                    if (File.Exists(db_resource2 + "bind"))
                    {
                        isimage = true;
                        string[] mok = read_db.get_fromfile(db_resource2 + "bind").Split(new[] { "Format" }, StringSplitOptions.RemoveEmptyEntries);
                        image_num = mok.Length - 1;
                        for (int spl1 = 1; spl1 < mok.Length; spl1++)
                        {
                            image_type.Add(mok[spl1].Substring(2, 3));
                        }

                        sb3.Append(read_db.get_fromfile(db_resource2 + "tail"));
                        sb3.Remove(0, 39);
                        int ret1 = sb3.ToString().IndexOf("</BINDATASTORAGE>");
                        int ret2 = sb3.ToString().IndexOf("</HWPML>");
                        sb3.Remove(ret1, ret2 - ret1 + 8);

                        // Same id shift as in save_suh_db: highest id first, offset by the images
                        // of earlier items.
                        if (gok_num != 0)
                        {
                            for (int seq = image_num; seq >= 1; seq--)
                            {
                                int n_seq = gok_num + seq;
                                sb3.Replace("Id=\"" + seq + "\"", "Id=\"" + n_seq + "\"");
                            }
                        }
                        sb4.Append(sb3);
                        sb3.Remove(0, sb3.Length);
                    }


                    if (joung == 1 || joung == 2)
                    {
                        // Page break before each criteria page except the first one overall.
                        if (suhang_allcad_num != 0 || fornum != 0)
                        {
                            sb2.Append(start_s);
                        }

                        if (istable)
                        {
                            sb3.Append(read_db.get_fromfile2(db_resource2 + "tables", db_resource + "tables"));
                        }
                        else
                        {
                            sb3.Append(read_db.get_fromfile2(db_resource2 + "table", db_resource + "table"));
                        }


                        if (isjundam)
                        {
                            sb3.Replace("レ수행평가기준표", convert_to_12fullname(m_subjstr.Substring(1)) + "과 수행평가 기준안");
                            sb3.Replace("レ평가번호", " " + m_subjstr[1] + "-" + r_file_nm[0] + "-");
                        }
                        else
                        {
                            sb3.Replace("レ수행평가기준표", convert_to_12fullname(m_subjstr) + "과 수행평가 기준안");
                            sb3.Replace("レ평가번호", " " + m_subjstr[0] + "-" + r_file_nm[0] + "-");
                        }

                        sb3.Replace("レ학년", "- " + m_hak + "학년 " + r_file_nm[0] + "학기 -");
                        sb3.Replace("レ학교", "");
                        sb3.Replace("レ단원명", m_danwon);
                        sb3.Replace("レ평가내용", m_naeyong);
                        sb3.Replace("レ영역", m_youngyuk);
                        sb3.Replace("レ평가유형", m_yuhyung);
                        sb3.Replace("レ대상", m_daesang);
                        sb3.Replace("レ시기", m_daysi);
                        sb3.Replace("レ준비물", m_junbimul);
                        sb3.Replace("レ유의점", read_db.get_tag2("18", "5", m_uii));
                        if (istable)
                        {
                            sb3.Replace("レ성취기준", read_db.get_text(m_sungchi));
                        }

                        sb3.Replace("レ기준테이블", read_db.get_fromfile2(db_resource2 + "pdan" + m_gol, db_resource + "pdan" + m_gol));
                        if (m_gol == "3")
                        {
                            sb3.Replace("レb", m_sjggubn2);
                            sb3.Replace("レc", m_sjggubn3);
                            sb3.Replace("レd", m_sjggubn4);

                            sb3.Replace("レ수", pgijuns[0]);
                            sb3.Replace("レ우", pgijuns[1]);
                            sb3.Replace("レ미", pgijuns[2]);

                        }
                        else if (m_gol == "4")
                        {
                            sb3.Replace("レa", m_sjggubn);
                            sb3.Replace("レb", m_sjggubn2);
                            sb3.Replace("レc", m_sjggubn3);
                            sb3.Replace("レd", m_sjggubn4);

                            sb3.Replace("レ수", pgijuns[0]);
                            sb3.Replace("レ우", pgijuns[1]);
                            sb3.Replace("レ미", pgijuns[2]);
                            sb3.Replace("レ양", pgijuns[3]);
                        }
                        else
                        {
                            sb3.Replace("レa", m_sjggubn);
                            sb3.Replace("レb", m_sjggubn2);
                            sb3.Replace("レc", m_sjggubn3);
                            sb3.Replace("レd", m_sjggubn4);
                            sb3.Replace("レe", m_sjggubn5);

                            sb3.Replace("レ수", pgijuns[0]);
                            sb3.Replace("レ우", pgijuns[1]);
                            sb3.Replace("レ미", pgijuns[2]);
                            sb3.Replace("レ양", pgijuns[3]);
                            sb3.Replace("レ가", pgijuns[4]);
                        }

                        sb8.Append(read_db.get_fromfile(db_resource2 + "ex"));
                        
                        if (isimage && gok_num != 0)
                        {
                            for (int seq = image_num; seq >= 1; seq--)
                            {
                                int n_seq = gok_num + seq;
                                sb8.Replace("BinItem=\"" + seq + "\"", "BinItem=\"" + n_seq + "\"");
                            }
                        }

                        sb3.Replace("レ예시문항", sb8.ToString());

                        sb2.Append(sb3);
                        sb3.Remove(0, sb3.Length);
                        sb8.Remove(0, sb8.Length);
                    }


                    if (joung == 1 || joung == 3)
                    {
                        sb3.Append(read_db.get_fromfile2(db_resource2 + "sam" + m_tem, db_resource + "sam" + m_tem));
                        // Only the first sheet of the whole document loses the text before its
                        // <CONTAINER>.
                        if (joung == 3 && suhang_allcad_num == 0 && fornum == 0)
                        {
                            sb3.Remove(0, sb3.ToString().IndexOf("<CONTAINER>"));
                        }

                        sb3.Replace("レ단원", m_danwon);
                        if (isnaesum)
                        {
                            sb3.Replace("レ내용", read_db.get_text("-" + m_pyungga + "-"));
                        }
                        else
                        {
                            sb3.Replace("レ내용", "");
                        }
                        
                        if (isjundam)
                        {
                            sb3.Replace("レ과목", read_db.get_subj_fullname(m_subjstr.Substring(1)));
                        }
                        else
                        {
                            sb3.Replace("レ과목", read_db.get_subj_fullname(m_subjstr));
                        }
                        sb3.Replace("レ년", m_hak);
                        sb2.Append(sb3);
                        sb3.Remove(0, sb3.Length);
                        

                        sb3.Append(read_db.get_fromfile(db_resource2 + "moon"));

                        if (isimage && gok_num != 0)
                        {
                            for (int seq = image_num; seq >= 1; seq--)
                            {
                                int n_seq = gok_num + seq;
                                sb3.Replace("BinItem=\"" + seq + "\"", "BinItem=\"" + n_seq + "\"");
                            }
                        }

                        sb2.Append(sb3);
                        sb3.Remove(0, sb3.Length);

                        // Unlike save_suh_db, an absent chum file adds no empty page-break
                        // paragraph here.
                        if (File.Exists(db_resource2 + "chum"))
                        {
                            sb3.Append(read_db.get_fromfile(db_resource2 + "chum"));

                            if (isimage && gok_num != 0)
                            {
                                for (int seq = image_num; seq >= 1; seq--)
                                {
                                    int n_seq = gok_num + seq;
                                    sb3.Replace("BinItem=\"" + seq + "\"", "BinItem=\"" + n_seq + "\"");
                                }
                            }

                            sb2.Append(sb3);
                        }

                        sb3.Remove(0, sb3.Length);
                    }



                    // The offset grows after the item, as in save_suh_db.
                    if (isimage)
                    {
                        gok_num += image_num;
                    }
                    fornum++;
                    suhang_allcad_num++;
                }//while문
                suhang_dbtbr1.Close();
                m_gyoka = m_gyoka + "_" + m_subjstr;
            }

            // When no subject yields a row, the connection is closed, a message is shown, and no
            // file is written or opened.
            if (suhang_allcad_num == 0)
            {
                conn12.Close();
                MessageBox.Show("선택된 과목의 수행평가가 존재하지 않습니다. 먼저 수행평가를 설정하신 후에 시도해주세요.");
                return;
            }

            conn12.Close();

            // Closing the body, writing the image list, naming, saving and opening the file all
            // follow save_suh_db exactly.
            if (gok_num == 0)
            {
                sb2.Append(read_db.get_fromfile(db_resource + "tail"));
            }
            else
            {
                sb3.Append("</SECTION></BODY><TAIL><BINDATASTORAGE>");
                sb3.Append(sb4);
                sb3.Append(read_db.get_fromfile(db_resource + "tail_image"));
                sb2.Append(sb3);
            }

            if (gok_num == 0)
            {
                sb1.Replace("レ그림테그", "");
            }
            else
            {
                string image_s = "<BINDATALIST Count=\"" + gok_num + "\">";

                for (int iii = 1; iii <= gok_num; iii++)
                {
                    image_s += "<BINITEM BinData=\"" + iii + "\" Format=\"" + image_type[iii] + "\" Type=\"Embedding\" />";
                }
                image_s += "</BINDATALIST>";
                sb1.Replace("レ그림테그", image_s);
            }

            sb1.Append(sb2);

            m_gyoka = m_gyoka.Trim('_') + ".hwp";
            StreamWriter out1 = new StreamWriter(".\\hwp\\" + m_gyoka);
            out1.Write(sb1);
            out1.Close();
            Process.Start(".\\hwp\\" + m_gyoka);

        }

        private int get_contain_string_num(string aa, string bb)
        {
            int re1 = 0;
            int ret = 0;
            int bb_length = bb.Length;
            while (true)
            {
                ret = aa.IndexOf(bb);
                if (ret == -1) { break; }
                re1++;
                ret = ret + bb_length;
                aa = aa.Remove(0, ret);
            }
            return re1;
        }


        /// <summary>
        /// Expands a short subject name by its first character only, so any name starting with one
        /// of the eight listed characters maps to that full name; all other names are returned
        /// unchanged.
        /// </summary>
        internal static string convert_to_12fullname(string from_shortname)
        {
            string re = from_shortname;
            // An empty string throws here, since it has no character at index 0.
            switch (from_shortname[0].ToString())
            {
                case "바":
                    re = "바른 생활";
                    break;
                case "슬":
                    re = "슬기로운 생활";
                    break;
                case "즐":
                    re = "즐거운 생활";
                    break;
                case "창":
                    re = "창의적 체험활동";
                    break;
                case "자":
                    re = "자율활동";
                    break;
                case "동":
                    re = "동아리활동";
                    break;
                case "봉":
                    re = "봉사활동";
                    break;
                case "진":
                    re = "진로활동";
                    break;
            }
            return re;
        }
    }
}
