/*
 * Checks the loader helpers: XML node paths, edits and round trips through XMLLoader, and an
 * archive's MD5 and unpacking under the run resource folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using GameLoader.FileSystem;
using GameLoader.FileSystem.Utils;
using Xunit;

namespace Tests
{
    public class LoaderTests : EngineTest
    {
        [Fact]
        public void XmlNodePathsAttributesAndSetTextSurviveGetXml()
        {
            var xml = XMLLoader.Parse("<?xml version=\"1.0\"?><config><ver x=\"1\">a</ver><ver>b</ver></config>");

            // Paths alternate an element name and an index, so "ver>1" is the second ver; "_text"
            // reads its text and "@" an attribute.
            Assert.Equal("b", xml.GetNode("config>0>ver>1")["_text"]);
            Assert.Equal("1", xml.GetNode("config>0>ver>0")["@x"]);
            Assert.Null(xml.GetNode("config>0>ver>0")["@y"]);
            // Only two ver elements exist, so index 2 gives null, as does an absent name.
            Assert.Null(xml.GetNode("config>0>ver>2"));
            Assert.Null(xml.GetNode("config>0>loaderVer>0"));

            xml.GetNode("config>0>ver>1")["_text"] = "c";
            xml.GetNode("config>0>ver>1")["@y"] = "2";
            // The changed text and the added attribute are written by GetXml and read back.
            var reparsed = XMLLoader.Parse(xml.GetXml());
            Assert.Equal("c", reparsed.GetNode("config>0>ver>1")["_text"]);
            Assert.Equal("2", reparsed.GetNode("config>0>ver>1")["@y"]);

            reparsed.Clear();
            Assert.Null(reparsed.GetNode("config>0"));
        }

        [Fact]
        public void ArchiveIsHashedAndDecompressedIntoRunResource()
        {
            Directory.CreateDirectory(root + "/src/loader");
            File.WriteAllText(root + "/src/loader/a.txt", "loader");
            var archive = root + "/loader.zip";
            // The entry names leave out the src folder itself, so the archive holds
            // "loader/a.txt", and that is where it lands under runResourcePath.
            ZipFile.CreateFromDirectory(root + "/src", archive);

            // The expected hash is the lowercase hex of the file's MD5.
            Assert.Equal(Convert.ToHexString(MD5.HashData(File.ReadAllBytes(archive))).ToLowerInvariant(),
                         CryptoUtils.BuildFileMd5(archive));
            FileAccessMgr.DecompressFile(archive, null);
            Assert.Equal("loader", File.ReadAllText(FileAccessMgr.runResourcePath + "loader/a.txt"));
        }
    }
}
