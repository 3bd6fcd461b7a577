/*
 * Runs whole saves of Form1 against a fresh copy of the program's folder and parses each written
 * document to check its text, order, shapes and embedded images. The constructor builds the folder
 * and database and then makes it current, and Dispose restores and deletes it. Item and Own add
 * database rows and per-item files before a test calls a save. Save runs that call and applies the
 * checks shared by all documents. Chars, Values and InOrder then read the parsed result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mono.Data.Sqlite;
using Xunit;
using dravalio.schoolmaster.hf_save_suh_mun_gijun;

// The current directory is the whole process's, and Form1 works in it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dravalio.schoolmaster.hf_save_suh_mun_gijun.Tests
{
    /// <summary>
    /// Each test works in a folder of its own holding the shipped settings and templates and a
    /// suh_s.mdb made from the shipped schema, as the program's folder does.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can restore the process-wide directory that the constructor
        /// replaces.
        /// </summary>
        private readonly string start = Environment.CurrentDirectory;
        /// <summary>
        /// A random name, so every test starts from an empty folder that no earlier test has
        /// touched.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// A field initializer, so it runs before the constructor body and before the directory
        /// switch; its save methods are only called later, from inside the test folder.
        /// </summary>
        private readonly Form1 form = new Form1(1);

        public JobTests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Copies the ini files at the top of the build output and every file at any depth
            // under prt_db.
            foreach (string file in Directory.GetFiles(bin, "*.ini").Concat(Directory.GetFiles(Path.Combine(bin, "prt_db"), "*", SearchOption.AllDirectories)))
            {
                // The path relative to the base directory, with any leading '/' removed so that
                // Path.Combine doesn't take it as rooted and drop dir: "/b/prt_db/x" under "/b"
                // becomes "prt_db/x".
                string to = Path.Combine(dir, file.Substring(bin.Length).TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            // Save reads the written document from here, so the folder must exist even when no
            // files were copied.
            Directory.CreateDirectory(Path.Combine(dir, "hwp"));
            // SQLite creates suh_s.mdb on the first Open, while OleDbConnection.Open refuses a
            // missing file, so the database has to exist before Form1 runs.
            Sql(File.ReadAllText(Path.Combine(bin, "suh_s.sql")));
            // A copy of the 과학 table's columns, which JundamSubjectTakesTheGradeFromItsName fills.
            Sql("CREATE TABLE [6과학] AS SELECT * FROM [과학]");
            // Switched last, so that all the copying above uses absolute paths.
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            // The folder can be deleted safely only once it is no longer the current directory.
            Environment.CurrentDirectory = start;
            Directory.Delete(dir, true);
        }

        private void Sql(string sql, params object[] values)
        {
            // Each statement opens and closes its own connection, so no connection is still open
            // on the file when Form1 reads it.
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(dir, "suh_s.mdb")))
            {
                conn.Open();
                SqliteCommand cmd = new SqliteCommand(sql, conn);
                // Bound by position, one for each "?" in order.
                foreach (object value in values) { cmd.Parameters.Add(new SqliteParameter { Value = value }); }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// An item whose texts are named by its sno: unit "단원sno", criteria "sno기준a" to e.
        /// </summary>
        private void Item(string subject, string sno, int prim, string ahak = "1", string sungchi = "")
        {
            // Twelve placeholders take sno, unit, content, prim, a text with a line break and the
            // characters <, > and &, criteria a to e, sungchi and ahak. The text stays well-formed
            // in the document only if it is escaped, which Save's LoadXml checks.
            Sql("insert into [" + subject + "] values (?, ?, ?, '영역', '평가내용', '유형', 3, ?, '', 2, '모둠', '없음', ?, ?, ?, ?, ?, ?, ?, ?)",
                sno, "단원" + sno, "내용" + sno, prim, "줄1\n<줄2> & 끝", sno + "기준a", sno + "기준b", sno + "기준c", sno + "기준d", sno + "기준e", sungchi, ahak);
        }

        /// <summary>
        /// Files of the item's own folder, each with the item's sno; with images, numbered from 1
        /// in its own files as the word processor writes them.
        /// </summary>
        private void Own(string grade, string sno, params string[] formats)
        {
            // For sno 1201 in grade 5 this gives prt_db/suh_db/5/과학/1/20/1201_, and the file kinds
            // are appended to it, as in 1201_moon.
            string path = Path.Combine(dir, "prt_db", "suh_db", grade, "과학", sno.Substring(0, 1), sno.Substring(1, 2), sno + "_");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Each picture refers to the item's own BinItem numbers, 1 to the number of formats,
            // so the save has to renumber them.
            string pics = string.Concat(formats.Select((f, i) => "<PICTURE><IMAGE BinItem=\"" + (i + 1) + "\"/></PICTURE>"));
            Func<string, string> paragraph = text => "<P ParaShape=\"2\" Style=\"0\"><TEXT CharShape=\"2\">" + text + pics + "</TEXT></P>";
            File.WriteAllText(path + "moon", paragraph("<CHAR>문항" + sno + "</CHAR>"));
            File.WriteAllText(path + "ex", paragraph("<CHAR>예시" + sno + "</CHAR>"));
            // With no images, the item has only its question and example files.
            if (formats.Length == 0) { return; }
            File.WriteAllText(path + "chum", paragraph(""));
            File.WriteAllText(path + "bind", "<BINDATALIST Count=\"" + formats.Length + "\">" + string.Concat(formats.Select((f, i) => "<BINITEM BinData=\"" + (i + 1) + "\" Format=\"" + f + "\" Type=\"Embedding\" />")) + "</BINDATALIST>");
            // Each stored image's text is its sno followed by its format, so the test can see
            // which item's image ended up under which id.
            File.WriteAllText(path + "tail", "</SECTION></BODY><TAIL><BINDATASTORAGE>" + string.Concat(formats.Select((f, i) => "<BINDATA Encoding=\"Base64\" Id=\"" + (i + 1) + "\">" + sno + f + "</BINDATA>")) + "</BINDATASTORAGE></TAIL></HWPML>");
        }

        /// <summary>
        /// Runs a save to its end, the opening of the written document, which Mono can't do, and
        /// checks what every document must be: well-formed HWPML with no marker left, every shape
        /// that it uses defined in its head, and a BINDATALIST that names each embedded image.
        /// </summary>
        private static XmlDocument Save(Action job, string name = "수행평가_과학.hwp")
        {
            // Relative to the test folder, which is current during the test.
            string path = Path.Combine("hwp", name);
            // Removed first so that a document from an earlier save in the same test can't pass
            // for this one.
            File.Delete(path);
            // Only Win32Exception is swallowed; any other failure of the job fails the test.
            try { job(); } catch (Win32Exception) { }
            string text = File.ReadAllText(path);
            Assert.DoesNotContain("レ", text);
            XmlDocument doc = new XmlDocument();
            // Throws on malformed XML, which fails the test.
            doc.LoadXml(text);
            Assert.Equal("HWPML", doc.DocumentElement.Name);
            foreach (string shape in new[] { "CharShape", "ParaShape" })
            {
                // For CharShape this collects the Id attributes of CHARSHAPELIST/CHARSHAPE.
                List<string> defined = Values(doc, "//" + shape.ToUpper() + "LIST/" + shape.ToUpper() + "/@Id");
                // Except leaves the ids that the body uses but the head doesn't define, with
                // duplicates collapsed.
                Assert.Empty(Values(doc, "//BODY//@" + shape).Except(defined));
            }
            List<string> stored = Values(doc, "//TAIL//BINDATA/@Id");
            // A document without a BINDATALIST counts as 0, so it passes only if the tail stores
            // no BINDATA either.
            Assert.Equal(stored.Count.ToString(), doc.SelectSingleNode("//BINDATALIST/@Count")?.Value ?? "0");
            // int.Parse sorts the ids by number, so "10" comes after "9", and the BINITEMs must
            // appear in that order.
            Assert.Equal(stored.OrderBy(int.Parse), Values(doc, "//BINITEM/@BinData"));
            return doc;
        }

        private static List<string> Values(XmlNode node, string xpath)
        {
            return node.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.Value).ToList();
        }

        /// <summary>
        /// The texts of the document's CHAR elements, in order.
        /// </summary>
        private static List<string> Chars(XmlDocument doc)
        {
            // InnerText gives the escaped text back unescaped, so callers compare with the raw
            // database values.
            return doc.SelectNodes("//CHAR").Cast<XmlNode>().Select(n => n.InnerText).ToList();
        }

        private static void InOrder(XmlDocument doc, params string[] texts)
        {
            // The "|" keeps a match from spanning two CHARs unless the searched text itself
            // contains "|".
            string all = string.Join("|", Chars(doc));
            // IndexOf finds only the first occurrence of each text.
            List<int> at = texts.Select(t => all.IndexOf(t)).ToList();
            Assert.DoesNotContain(-1, at);
            // The positions must be in ascending order, matching the order of the arguments.
            Assert.Equal(at.OrderBy(i => i), at);
        }

        [Fact]
        public void ButtonPrintsTheFirstTermOfBothSubjects()
        {
            Item("과학", "1201", 1);
            Item("과학", "2201", 2, "2");
            Item("국어", "1301", 1);
            // Unlike the field, the parameterless constructor builds the real window with its
            // button.
            Form1 window = new Form1();
            window.Show();
            XmlDocument doc = Save(() => window.Controls.OfType<Button>().Single().PerformClick(), "수행평가_과학_국어.hwp");
            window.Close();
            InOrder(doc, "과학과 수행평가 기준안", "단원1201", "국어과 수행평가 기준안", "단원1301");
            // 2201 has ahak "2", so it belongs to the second term and must not appear.
            Assert.DoesNotContain("단원2201", Chars(doc));
        }

        [Fact]
        public void SaveOneItemChosenByItsNumber()
        {
            Item("과학", "1201", 1);
            Item("과학", "1202", 2);
            // The "2" selects 1202, whose prim is 2; it is not matched against the sno.
            XmlDocument doc = Save(() => form.save_suh_db("과학", "", "2", "", 1, false));
            Assert.Contains("단원1202", Chars(doc));
            Assert.DoesNotContain("단원1201", Chars(doc));
            Assert.Contains("- 5학년 1학기 -", Chars(doc));
            Assert.Contains("3월 2주", Chars(doc));
        }

        [Fact]
        public void SaveChosenItemsOfTwoSubjectsInTheOrderGiven()
        {
            Item("과학", "1201", 1);
            Item("과학", "1202", 2);
            Item("국어", "1301", 1);
            Item("국어", "1302", 2);
            XmlDocument doc = Save(() => form.save_suh_db(new List<string> { "과학", "국어" }, "", new List<string> { "2", "1" }, "", 2, false), "수행평가_과학_국어.hwp");
            // The output follows the order of the lists given, not prim order.
            InOrder(doc, "단원1202", "단원1201", "단원1302", "단원1301");
        }

        [Fact]
        public void SaveAllItemsOfOneTermInSnoOrder()
        {
            Item("과학", "1302", 1);
            Item("과학", "1201", 2);
            Item("과학", "2101", 3, "2");
            // 1302 has prim 1 and 1201 has prim 2, yet 1201 must come first, so the order is by
            // sno; 2101 has ahak "2" and is left out.
            XmlDocument doc = Save(() => form.save_suh_db_all(new List<string> { "과학" }, "", "1", "", 1, false));
            InOrder(doc, "단원1201", "단원1302");
            Assert.DoesNotContain("단원2101", Chars(doc));
        }

        [Fact]
        public void ModesPrintCriteriaSamplesOrBoth()
        {
            Item("과학", "1201", 1);
            foreach (int mode in new[] { 1, 2, 3 })
            {
                XmlDocument doc = Save(() => form.save_suh_db("과학", "", "1", "", mode, false));
                // Only mode 3 leaves out the criteria heading.
                Assert.Equal(mode != 3, Chars(doc).Contains("과학과 수행평가 기준안"));
                // Only mode 2 leaves out the containers.
                Assert.Equal(mode != 2, doc.SelectSingleNode("//CONTAINER") != null);
                // With samples only, the first sample continues the head's open paragraph.
                Assert.Equal(mode == 3, doc.SelectSingleNode("//SECTION/P[1]//CONTAINER") != null);
            }
        }

        [Fact]
        public void ItemFilesAndImagesAreNumberedOnAfterEachOther()
        {
            Item("과학", "1201", 1);
            Item("과학", "1202", 2);
            // 1303 has no folder under prt_db/suh_db/5/과학/1/30.
            Item("과학", "1303", 3);
            Own("5", "1201", "png", "jpg");
            Own("5", "1202", "bmp", "gif", "png");
            List<Action> jobs = new List<Action>
            {
                () => form.save_suh_db(new List<string> { "과학" }, "", new List<string> { "1", "2", "3" }, "", 1, false),
                () => form.save_suh_db_all(new List<string> { "과학" }, "", "1", "", 1, false),
            };
            foreach (Action job in jobs)
            {
                XmlDocument doc = Save(job);
                // The ids run on across items: 1201's two images keep 1 and 2, and 1202's three
                // become 3 to 5.
                Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Values(doc, "//BINDATA/@Id"));
                Assert.Equal(new[] { "1201png", "1201jpg", "1202bmp", "1202gif", "1202png" }, Values(doc, "//BINDATA/text()"));
                Assert.Equal(new[] { "png", "jpg", "bmp", "gif", "png" }, Values(doc, "//BINITEM/@Format"));
                // Each item's example, question and attachment show its own images.
                Assert.Equal(new[] { "1", "2", "1", "2", "1", "2", "3", "4", "5", "3", "4", "5", "3", "4", "5" }, Values(doc, "//IMAGE/@BinItem"));
                // The third item has no folder of its own and takes the shared templates.
                InOrder(doc, "예시1201", "문항1201", "예시1202", "문항1202", "단원1303");
                // The shared templates are used in place of the per-item question files.
                Assert.DoesNotContain("문항1303", Chars(doc));
            }
        }

        [Fact]
        public void ScaleGivenByTheCallerOrInSuhIni()
        {
            Item("과학", "1201", 1);
            // With an empty scale the labels come from the settings in the folder; three labels
            // take criteria b to d.
            List<string> chars = Chars(Save(() => form.save_suh_db("과학", "", "1", "", 2, false)));
            Assert.Equal(new[] { "상", "1201기준b", "중", "1201기준c", "하", "1201기준d" }, chars.SkipWhile(c => c != "상").Take(6));
            chars = Chars(Save(() => form.save_suh_db("과학", "", "1", "A-B-C-D", 2, false)));
            // Four labels take criteria a to d.
            Assert.Equal(new[] { "A", "1201기준a", "B", "1201기준b", "C", "1201기준c", "D", "1201기준d" }, chars.SkipWhile(c => c != "A").Take(8));
            chars = Chars(Save(() => form.save_suh_db("과학", "", "1", "A-B-C-D-E", 2, false)));
            // Five labels take criteria a to e; only the last two are checked.
            Assert.Equal(new[] { "D", "1201기준d", "E", "1201기준e" }, chars.SkipWhile(c => c != "D").Take(4));
        }

        [Fact]
        public void JundamSubjectTakesTheGradeFromItsName()
        {
            Item("6과학", "1201", 1);
            Own("6", "1201");
            // The last argument is true here, and the item folder lies under grade 6, not 5.
            List<string> chars = Chars(Save(() => form.save_suh_db("6과학", "", "1", "", 1, true), "수행평가_6과학.hwp"));
            Assert.Contains("과학과 수행평가 기준안", chars);
            Assert.Contains("평가 번호: 과-1-  ", chars);
            // The grade comes from the subject name, and the heading above uses the name without
            // its digit.
            Assert.Contains("- 6학년 1학기 -", chars);
            Assert.Contains("6학년 과학 수행평가", chars);
            // The question file is found under grade 6.
            Assert.Contains("문항1201", chars);
        }

        [Fact]
        public void ItemWithAnAchievementStandardTakesTables()
        {
            // The angle brackets in sungchi check that it is escaped.
            Item("과학", "1201", 1, "1", "성취<기준>");
            Item("과학", "1202", 2);
            XmlDocument doc = Save(() => form.save_suh_db_all(new List<string> { "과학" }, "", "1", "", 2, false));
            // The table heading appears exactly once, for 1201 only; 1202 has an empty sungchi.
            Assert.Single(Chars(doc), "성취 기준");
            InOrder(doc, "단원1201", "성취 기준", "성취<기준>", "단원1202");
        }
    }
}
