/*
 * Runs the shared utility library's code. This covers the SQLite-backed courseware and resource
 * caches, the attribute-driven OrmSys mapping, RC4Crypto tokens and a set of helpers: paths, query
 * strings, serialization, zip files and the messenger. SqlLiteHelper.DBPath is static, so every
 * database test points it at its own fresh temp folder before any call. RC4Crypto output is
 * checked by an independent decoder built from the Md5, Pad and Rc4 helpers at the end. The nested
 * KindRow and Sample types give the ORM and the serializers data to work on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MireRa.CommonUtils;
using MireRa.CommonUtils.LocalDbManage;
using MireRa.CommonUtils.ManageMyCourseware;
using MireRa.Windows.Messaging;
using Xunit;

namespace MireRa.Tests
{
    public class CommonUtilsTests
    {
        [Fact]
        public void CoursewareCacheFindsASavedCoursewareUntilItsFileIsGone()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mirera-cw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            SqlLiteHelper.DBPath = Path.Combine(dir, "MyResource.db");

            // As MireRaApp does: the storage root of the user, then a downloaded courseware saved and looked up.
            MyCoursewareManager.UpdateResPath("u1", "Teacher", dir);
            // SaveRes returns the path where the downloaded file belongs, under the root set just
            // before. The apostrophe in the title checks that the stored text survives the SQL.
            string path = MyCoursewareManager.SaveRes(new MyCoursewareEx
            {
                Id = "c1", Title = "O'Lesson.pptx", UserId = "u1", UserName = "Teacher", ChapterId = "ch1", LoginPlantFormCode = "p1"
            });
            Assert.StartsWith(dir, path);
            Directory.CreateDirectory(Path.Combine(dir, "u1", "c1")); // as the downloader does; the path uses '\\' (MONO_IOMAP maps it)
            File.WriteAllText(path, "x");

            // CheckRes returns the path only while both the row and its file exist.
            Assert.Equal(path, MyCoursewareManager.CheckRes("c1", "u1"));
            Assert.Equal("O'Lesson.pptx", MyCoursewareManager.GetFullRes("c1", "u1").Title);
            Assert.Single(MyCoursewareManager.GetOfflineCourseware("u1", "ch1", "p1"));
            Assert.Empty(MyCoursewareManager.GetOfflineCourseware("u1", "ch2", "p1"));
            // The stored time must come back unchanged to the second.
            Assert.True(MyCoursewareManager.UpdateResCurrentUsedTime("c1", "u1", new DateTime(2024, 5, 6, 7, 8, 9)));
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), MyCoursewareManager.GetFullRes("c1", "u1").CurrentUsedTime);

            // A row whose file is gone counts as missing and is removed.
            File.Delete(path);
            // The string "0" marks a missing courseware. The table is then read directly to prove
            // that the row was deleted, not just hidden.
            Assert.Equal("0", MyCoursewareManager.CheckRes("c1", "u1"));
            Assert.Empty(OrmSys.Serialize<MyCoursewareEx>(SqlLiteHelper.ExecuteDataTable("SELECT * FROM MyCourseware")));
        }

        [Fact]
        public void Rc4EncodeGivesAnAuthcodeThatDecodesToThePassword()
        {
            // A token is expected to start with "a". Encoding the same text twice must give the
            // same token, and empty text must give an empty token.
            string token = RC4Crypto.Instance.encode("pässword");
            Assert.StartsWith("a", token);
            Assert.Equal(token, RC4Crypto.Instance.encode("pässword"));
            Assert.Equal("", RC4Crypto.Instance.encode(""));

            // Decoded by the authcode rule the server applies: RC4 over "0000000000" + check + text.
            string key = Md5(Md5("YOUR_UC_KEY").Substring(0, 16));
            string keyb = Md5(Md5("YOUR_UC_KEY").Substring(16, 16));
            // The token after its first letter is base64 with the padding stripped; Pad restores
            // it. ISO-8859-1 maps each byte to one char, so Rc4 works byte for byte.
            string plain = Rc4(Encoding.GetEncoding("iso-8859-1").GetString(Convert.FromBase64String(Pad(token.Substring(1)))), key + Md5(key + "a"));
            // Decrypted layout: 10 zeros, then a 16-character check taken from Md5(text + keyb),
            // then the text itself from offset 26.
            Assert.Equal("0000000000", plain.Substring(0, 10));
            Assert.Equal("pässword", plain.Substring(26));
            Assert.Equal(Md5("pässword" + keyb).Substring(0, 16), plain.Substring(10, 16));
        }

        [Fact]
        public void Rc4EncodeOfChineseTextDecodesToItsUtf8Bytes()
        {
            string token = RC4Crypto.Instance.encode("密码");
            string key = Md5(Md5("YOUR_UC_KEY").Substring(0, 16));
            string plain = Rc4(Encoding.GetEncoding("iso-8859-1").GetString(Convert.FromBase64String(Pad(token.Substring(1)))), key + Md5(key + "a"));
            // The text part holds the UTF-8 bytes of the input. Taking them back through
            // ISO-8859-1 and decoding as UTF-8 recovers 密码.
            Assert.Equal("密码", Encoding.UTF8.GetString(Encoding.GetEncoding("iso-8859-1").GetBytes(plain.Substring(26))));
        }

        [Fact]
        public void ResourceCacheStoresJpegAsImageAndReadsTablesByTheirAttributeName()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mirera-res-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            SqlLiteHelper.DBPath = Path.Combine(dir, "MyResource.db");

            // The apostrophe in the root path checks that the path is stored and read back intact.
            string root = Path.Combine(dir, "O'Brien");
            MyResourceManager.UpdateResPath("u1", "Teacher", root);
            Assert.Equal(root, MyResourceManager.GetResPath("u1", "Teacher"));
            MyResourceManager.SaveRes(new MyResourceEx { CourseId = "r1", Title = "photo.jpeg", FileExt = "jpeg", UserId = "u1", UserName = "Teacher" });

            // The JPEG, per the test name, is expected to be stored with FileType "1".
            // Serialize<T>() without a table reads the table named by T's TableOrm attribute.
            Assert.Equal("1", Assert.Single(OrmSys.Serialize<MyResourceEx>()).FileType);
            Assert.Equal(root, Assert.Single(OrmSys.Serialize<MyResourcePathEx>()).ResPath);
        }

        // A null property leaves its column out of the insert, so the column's default applies.
        [Fact]
        public void OrmInsertLeavesANullColumnToItsDefault()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mirera-orm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            SqlLiteHelper.DBPath = Path.Combine(dir, "MyResource.db");
            // OrmSynchronize creates the KindRows table from KindRow's attributes, which the
            // insert below needs.
            OrmSys.OrmSynchronize<KindRow>();
            OrmSys.Add(new KindRow { Id = "a" });
            // Kind is left null, so its column is omitted from the insert and DEFAULT 'plain'
            // fills it. Inserting NULL would break the NOT NULL rule.
            Assert.Equal("plain", Assert.Single(OrmSys.Serialize<KindRow>()).Kind);
        }

        // The file helpers keep to the given folder: a free unique name beside the file, a write probe that
        // leaves the user's files alone, and the parent one level up with or without a trailing separator.
        [Fact]
        public void StringExtensionsFileHelpersKeepToTheGivenFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mirera-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Demo.zip"), "a");
            // With both Demo.zip and Demo_0.zip taken, the unique name must be yet another free
            // name in the same folder.
            File.WriteAllText(Path.Combine(dir, "Demo_0.zip"), "b");
            string name = Path.Combine(dir, "Demo.zip").GetUniqueFileName();
            Assert.Equal(dir, Path.GetDirectoryName(name));
            Assert.False(File.Exists(name));

            File.WriteAllText(Path.Combine(dir, "test.txt"), "notes");
            // Both probes must report write access without touching test.txt. Three files
            // afterwards shows that no probe file is left over.
            Assert.True(dir.HasFolderAuth());
            Assert.True(MireRa.Ipc.Common.StringExtensions.HasFolderAuth(dir));
            Assert.Equal("notes", File.ReadAllText(Path.Combine(dir, "test.txt")));
            Assert.Equal(3, Directory.GetFiles(dir).Length);

            string folder = Path.Combine(dir, "a", "b");
            Assert.Equal(Path.Combine(dir, "a"), folder.GetParentFolder());
            // A trailing separator must not count as an extra level.
            Assert.Equal(Path.Combine(dir, "a"), (folder + Path.DirectorySeparatorChar).GetParentFolder());
        }

        [Fact]
        public void GetParameterFindsTheNamedParameterAndItsSeparator()
        {
            // "id" must not be matched inside "question_id".
            Assert.Equal("5", CefBrowserHelper.GetParameter("question_id=q1&id=5", "id"));
            // With listed names, the "&b" after the value ends it although "&b" also occurs earlier.
            Assert.Equal("x", CefBrowserHelper.GetParameter("z=&b&a=x&b=2", "a", new List<string> { "a", "b" }));
        }

        [Fact]
        public void RandomTreatsItemsEqualUnderTheComparerAsOne()
        {
            // "a" and "A" are equal under the comparer, so even when 2 items are asked for, only
            // one comes back.
            Assert.Single(new[] { "a", "A" }.Random(StringComparer.OrdinalIgnoreCase, 2));
        }

        [Fact]
        public void NumberToBooleanConverterReadsTheLiteralTrue()
        {
            Assert.True(Newtonsoft.Json.JsonConvert.DeserializeObject<bool>("true", new Newtonsoft.Json.NumberToBooleanConverter()));
        }

        [Fact]
        public void SerializableHelperRoundTripsBinaryFilesAndXml()
        {
            var value = new Sample { Name = "课件", Numbers = new List<int> { 1, 2, 3 } };
            string file = Path.Combine(Path.GetTempPath(), "mirera-ser-" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.True(SerializableHelper.SaveAsBinary(value, file, true));
                Sample back = SerializableHelper.LoadBinaryFile<Sample>(file, true);
                Assert.Equal(value.Name, back.Name);
                Assert.Equal(value.Numbers, back.Numbers);
            }
            finally
            {
                File.Delete(file);
            }
            // Loading a file that no longer exists gives null rather than an exception.
            Assert.Null(SerializableHelper.LoadBinaryFile<Sample>(file, true));
            // Bytes of a List<string> read as a Sample must raise SerializationException.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => SerializableHelper.ByteToObject<Sample>(SerializableHelper.ObjectToByte(new List<string> { value.Name })));
            Assert.Equal(value.Numbers, SerializableHelper.Deserialize<Sample>(SerializableHelper.Serialize(value)).Numbers);
        }

        [Fact]
        public void MessengerDeliversByTokenToLiveRecipientsOnly()
        {
            var messenger = new Messenger();
            var recipient = new object();
            var got = new List<string>();
            // The recipient is registered for token t1 only, so the t2 message and anything sent
            // after Unregister must not reach it.
            messenger.Register<string>(recipient, "t1", got.Add);
            messenger.Send("to t1", "t1");
            messenger.Send("to t2", "t2");
            messenger.Unregister<string>(recipient);
            messenger.Send("after", "t1");
            Assert.Equal(new[] { "to t1" }, got);
        }

        [Fact]
        public void ZiplibHelperZipsAndUnzipsWithAPassword()
        {
            string root = Path.Combine(Path.GetTempPath(), "mirera-zip-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "hello");
            string zip = Path.Combine(root, "p.zip");
            try
            {
                ZiplibHelper.Zip(source, zip, "pw");
                ZiplibHelper.UnZip(zip, Path.Combine(root, "out"), "pw");
                Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "out", "sub", "a.txt")));
                // A wrong password must make extraction fail.
                Assert.ThrowsAny<Exception>(() => ZiplibHelper.UnZip(zip, Path.Combine(root, "bad"), "wrong"));
                // Zipping a folder that does not exist reports false instead of throwing.
                Assert.False(ZiplibHelper.ZipFileDictory(Path.Combine(root, "missing"), Path.Combine(root, "m.zip")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [TableOrm("KindRows")]
        public class KindRow
        {
            [FileOrm(ColumnType.VarChar, Lenght = 10, IsEntityKey = true, IsNullable = false)]
            public string Id { get; set; }

            [FileOrm(ColumnType.VarChar, Lenght = 10, IsNullable = false, DefaultString = "DEFAULT 'plain'")]
            public string Kind { get; set; }
        }

        [Serializable]
        public class Sample
        {
            public string Name { get; set; }

            public List<int> Numbers { get; set; }
        }

        /// <summary>
        /// Lowercase hex of the MD5 of the UTF-8 bytes, always 32 characters, so Substring(0, 16)
        /// and Substring(16, 16) are its two halves.
        /// </summary>
        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        private static string Pad(string base64)
        {
            // Restores the '=' padding. For example, a length of 10 gives (4 - 2) % 4 = 2 '=', and
            // a length of 12 gives (4 - 0) % 4 = 0.
            return base64 + new string('=', (4 - base64.Length % 4) % 4);
        }

        /// <summary>
        /// RC4: key scheduling with the key's char codes, then one keystream byte XORed into each
        /// char of data. This is valid while every char is below 256, as the ISO-8859-1 input
        /// ensures.
        /// </summary>
        private static string Rc4(string data, string key)
        {
            int[] box = new int[256];
            for (int i = 0; i < 256; i++) box[i] = i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + box[i] + key[i % key.Length]) % 256;
                int t = box[i]; box[i] = box[j]; box[j] = t;
            }
            var result = new StringBuilder();
            for (int n = 0, a = 0, j = 0; n < data.Length; n++)
            {
                a = (a + 1) % 256;
                j = (j + box[a]) % 256;
                int t = box[a]; box[a] = box[j]; box[j] = t;
                result.Append((char)(data[n] ^ box[(box[a] + box[j]) % 256]));
            }
            return result.ToString();
        }

        // A server error reply carries a code and a description: Message is the description, ErrorCode the code;
        // a reply with neither gives its own text.
        [Fact]
        public void NetResultExceptionMessageIsTheServersDescription()
        {
            // The result "000002" is expected to become ErrorCode 2 and resultDesc the Message. A
            // reply without those fields gives its raw text as the Message.
            var ex = new NetResultException("{\"result\":\"000002\",\"resultDesc\":\"参数错误\"}");
            Assert.Equal("参数错误", ex.Message);
            Assert.Equal(2, ex.ErrorCode);
            Assert.Equal("{\"x\":1}", new NetResultException("{\"x\":1}").Message);
        }
    }
}
