using System;
using System.IO;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.BasicElements.FileControls;
using Xunit;

namespace MireRa.Tests
{
    /// <summary>
    /// The drawing board (MireRa.DrawingBoard) is WPF through and through; what runs without PresentationCore is
    /// the file factory's handling of .tir packages (unpack, then ask the package what it is) and
    /// its video-by-extension rule.
    /// </summary>
    public class DrawingBoardTests : IDisposable
    {
        private readonly string work = Path.Combine(Path.GetTempPath(), "DrawingBoardTests_" + Guid.NewGuid().ToString("N"));

        public DrawingBoardTests()
        {
            Directory.CreateDirectory(work);
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
        }

        private string MakePackage(string name, string manifest)
        {
            string source = Directory.CreateDirectory(Path.Combine(work, name + "_src")).FullName;
            File.WriteAllText(Path.Combine(source, "index.html"), "<html>tool</html>");
            if (manifest != null)
            {
                File.WriteAllText(Path.Combine(source, TirManager.ManifestName), manifest);
            }
            string package = Path.Combine(work, name + ".tir");
            ZiplibHelper.Zip(source, package, GlobalConstantCU.ZipTirPwd);
            return package;
        }

        /// <summary>
        /// A .tir put on the board is unpacked into a folder of its own and its index page is
        /// returned; the package's manifest then says it is a tool, which opens in the small view.
        /// </summary>
        [Fact]
        public void TirPackage_IsUnpackedToItsOwnFolderAndToolsOpenInTheSmallView()
        {
            string package = MakePackage("Clock", "{\"TirId\":\"t10\",\"TirName\":\"Clock\",\"TirCategory\":\"CommonTool\"}");

            string index = FileControlFactory.UnZipTir(package);
            string again = FileControlFactory.UnZipTir(package);
            try
            {
                Assert.Equal("index.html", Path.GetFileName(index));
                Assert.Equal("<html>tool</html>", File.ReadAllText(index));
                Assert.NotEqual(Path.GetDirectoryName(index), Path.GetDirectoryName(again));

                TirModel model = TirManager.Instance.GetResToolType(Path.GetDirectoryName(index));
                Assert.Equal("t10", model.TirId);
                Assert.True(TirManager.Instance.CheckIsOpenInForm(model));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(index), true);
                Directory.Delete(Path.GetDirectoryName(again), true);
            }
        }

        /// <summary>
        /// A package without a manifest is of category Other and opens in the full HTML view.
        /// </summary>
        [Fact]
        public void TirPackage_WithoutManifestOpensInTheFullView()
        {
            string index = FileControlFactory.UnZipTir(MakePackage("Lesson", null));
            try
            {
                TirModel model = TirManager.Instance.GetResToolType(Path.GetDirectoryName(index));
                Assert.Equal(TirCategory.Other, model.TirCategory);
                Assert.False(TirManager.Instance.CheckIsOpenInForm(model));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(index), true);
            }
        }

        /// <summary>
        /// Only .tir/.tirx files are unpacked; anything else, and a damaged package, gives an
        /// empty path.
        /// </summary>
        [Fact]
        public void UnZipTir_RefusesOtherFilesAndDamagedPackages()
        {
            string zip = Path.Combine(work, "notes.zip");
            File.WriteAllText(zip, "not a package");
            string damaged = Path.Combine(work, "damaged.tirx");
            File.WriteAllText(damaged, "not a zip");

            Assert.Equal(string.Empty, FileControlFactory.UnZipTir(zip));
            Assert.Equal(string.Empty, FileControlFactory.UnZipTir(damaged));
        }

        /// <summary>
        /// Video files (which the factory plays from where they are instead of copying them) are
        /// told by extension, with or without the dot and in any case.
        /// </summary>
        [Fact]
        public void IsVideo_ByExtension()
        {
            Assert.True(FileControlFactory.IsVideo(".MP4"));
            Assert.True(FileControlFactory.IsVideo("rmvb"));
            Assert.False(FileControlFactory.IsVideo(".mp3"));
            Assert.False(FileControlFactory.IsVideo("swf"));
        }
    }
}
