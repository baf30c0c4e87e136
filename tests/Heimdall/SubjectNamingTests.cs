using System;
using System.IO;
using System.Linq;
using Heimdall.SubjectNaming.Application;
using Heimdall.SubjectNaming.Domain;
using Heimdall.SubjectNaming.Infra;
using Xunit;

namespace Tests.Heimdall
{
    public class SubjectNamingTests
    {
        [Fact]
        public void SubjectNamesParseAreKeptByTaskKeyAndWrittenToAFile()
        {
            var keeper = new SubjectNamesKeeper(new SubjectName("default", "step"));
            var saver = new StubNamesSaverOnNewFile("ABC");
            var transformer = new SubjectNamesKeeperSaverTransformer(keeper, saver, new EmptyTransformerAndWriter());
            string[] before = writtenFiles();

            new SubjectNamesDatabaseReducer(transformer, keeper).Reduce(new[]
            {
                new SubjectName("orig", "p=proj_step_taskkeyvalue=ABC_e=dev"),
                new SubjectName("other", "p=proj_taskkeyvalue=XYZ"),
                new SubjectName("no key", "p=proj"),
                new SubjectName("two, no key", "p=proj_e=dev"),
            });

            Assert.Equal("orig", keeper.GetFromCache("ABC").Original);
            Assert.Equal("p=proj_step_x_EmptyTransformerAndWriter_taskkeyvalue=ABC_e=dev", keeper.GetFromCache("ABC").Transformed);
            Assert.Equal("other", keeper.GetFromCache("XYZ").Original);
            Assert.Equal("default", keeper.GetFromCache("none").Original);
            // Only the saver's own task key is saved, and that save wrote a new file.
            Assert.Equal("orig", saver.GetPrevioslySaved().Original);
            string[] added = writtenFiles().Except(before).ToArray();
            Assert.Single(added);
            Assert.Equal("Test", File.ReadAllText(added[0]));
            File.Delete(added[0]);
        }

        [Fact]
        public void NameElementsParseByTypeAndPosition()
        {
            SubjectNameElement key = new SubjectName("o", "p=proj_taskkeyvalue=K1_e=dev").TransformedName;
            Assert.Equal(SubjectNameElementType.TaskKeyValue, key.ElementType);
            Assert.Equal("K1", key.ToString());
            Assert.Equal(3, key.Position);
            Assert.Equal(SubjectNameElement.None, new SubjectName("o", "taskkeyvalue=K1").TransformedName);
            Assert.Throws<ArgumentException>(() => new SubjectName("o", "a__taskkeyvalue=K").TransformedName);
        }

        [Fact]
        public void ElementPositionsFollowTheNamingOrder()
        {
            Assert.Equal(0, SubjectNameElement.FromString("project=proj").Position);
            Assert.Equal(2, SubjectNameElement.FromString("task=t1").Position);
            Assert.Equal(5, SubjectNameElement.FromString("dateofgeneration=d").Position);
            Assert.Equal(6, SubjectNameElement.FromString("x=y").Position);
        }

        /// <summary>
        /// The writer names its file after the time and puts it at the program folder's path; where
        /// that path lacks its closing separator (Mono) the file lands beside the folder, its name
        /// prefixed with the folder's.
        /// </summary>
        private static string[] writtenFiles()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            return new[] { baseDir, Path.GetDirectoryName(baseDir), Directory.GetCurrentDirectory() }
                .Distinct()
                .SelectMany(dir => Directory.GetFiles(dir, "*.txt"))
                .Where(f => System.Text.RegularExpressions.Regex.IsMatch(Path.GetFileName(f), @"\d{4}\.\d\d\.\d\d\.\d\d\.\d\d\.\d\d\.txt$"))
                .ToArray();
        }
    }
}
