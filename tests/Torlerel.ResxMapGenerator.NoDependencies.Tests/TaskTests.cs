/*
 * Each test writes .resx files into a fresh temp project folder, runs TorlerelResxMapGeneratorTask
 * through Run with the recording Engine, and inspects what lands under
 * obj/TorlerelResxMapGenerator; Dispose deletes the folder. WriteResx and Data build the XML as
 * plain strings, and ReadTable pulls key and value pairs back out of the generated
 * {ProjectName}.ResxMap.cs. xUnit makes a new instance for each test, so no two tests share a
 * folder or an engine.
 */
using Microsoft.Build.Framework;
using System.Collections;
using System.Text.RegularExpressions;
using Xunit;

namespace Torlerel.ResxMapGenerator.NoDependencies.Tests
{
    /// <summary>
    /// Runs the task as MSBuild does, on a project folder written into a temp directory.
    /// </summary>
    public class TaskTests : IDisposable
    {
        /// <summary>
        /// Bitmap is the only type the tests expect to be taken; Base64Mime marks an inline base64
        /// value and FileRef a value of the form path;type.
        /// </summary>
        private const string Bitmap = "System.Drawing.Bitmap, System.Drawing";
        private const string Base64Mime = "application/x-microsoft.net.object.bytearray.base64";
        private const string FileRef = "System.Resources.ResXFileRef, System.Windows.Forms";

        /// <summary>
        /// The prefix is only part of the name; each instance gets its own new folder.
        /// </summary>
        private readonly string projectDirectory = Directory.CreateTempSubdirectory("resxmap").FullName;
        private readonly Engine engine = new();

        /// <summary>
        /// Deletes the project folder.
        /// </summary>
        public void Dispose() => Directory.Delete(projectDirectory, true);

        [Fact]
        public void ResxFilesAtAnyDepthLandInOneTableUnderTheProjectNamespace()
        {
            WriteResx("Root.resx", Data("logo", Bitmap, "AAEC", Base64Mime));
            WriteResx(Path.Combine("Forms", "Dialog", "FileManager.resx"), Data("pictureBox1.Image", Bitmap, "AwQF", Base64Mime));

            // The hyphen is not kept: "My-Project" gives the namespace My_Project, and keys are
            // that namespace, the folder path dotted, the file name without .resx, then the
            // resource name, so Forms/Dialog/FileManager.resx and pictureBox1.Image give
            // My_Project.Forms.Dialog.FileManager.pictureBox1.Image.
            Assert.True(Run("My-Project"));

            var output = Path.Combine(projectDirectory, "obj", "TorlerelResxMapGenerator");
            // Ordinal ordering makes the check independent of the order GetFiles returns.
            Assert.Equal(new[] { "ComponentResourceManager.cs", "MyResourceManager.cs", "My_Project.ResxMap.cs", "ResourceManager.cs" },
                Directory.GetFiles(output).Select(Path.GetFileName).Order(StringComparer.Ordinal));
            Assert.Equal(new Dictionary<string, string> { ["My_Project.Root.logo"] = "AAEC", ["My_Project.Forms.Dialog.FileManager.pictureBox1.Image"] = "AwQF" },
                ReadTable("My_Project"));
            Assert.Contains("namespace My_Project", File.ReadAllText(Path.Combine(output, "My_Project.ResxMap.cs")));
            // Both generated managers reach the table through the project namespace.
            Assert.Contains("My_Project.ResxMap.IsBitmap", File.ReadAllText(Path.Combine(output, "ComponentResourceManager.cs")));
            Assert.Contains("My_Project.ResxMap.IsBitmap", File.ReadAllText(Path.Combine(output, "ResourceManager.cs")));
        }

        [Fact]
        public void OnlyEmbeddedBitmapsAndFileReferencesToBitmapsAreTaken()
        {
            // The expected table value is Convert.ToBase64String of these bytes, so a referenced
            // file's raw bytes are read and encoded.
            byte[] bmp = { 0x42, 0x4D, 1, 2, 3 };
            Directory.CreateDirectory(Path.Combine(projectDirectory, "Resources"));
            File.WriteAllBytes(Path.Combine(projectDirectory, "Resources", "x.bmp"), bmp);
            File.WriteAllText(Path.Combine(projectDirectory, "Resources", "note.txt"), "text");
            // Of these seven entries only "embedded" and "referenced" are expected; an untyped
            // string, an Icon, an enum value, a reference to a text file and an empty Bitmap are
            // all left out. The embedded value's newlines and indents are removed, giving
            // "AAECAwQF". The reference path is taken relative to the .resx folder, so
            // Properties\..\Resources\x.bmp resolves.
            WriteResx(Path.Combine("Properties", "Resources.resx"),
                Data("embedded", Bitmap, "\n        AAEC\n        AwQF\n", Base64Mime),
                Data("referenced", FileRef, @"..\Resources\x.bmp;" + Bitmap),
                Data("text", null, "hello"),
                Data("icon", "System.Drawing.Icon, System.Drawing", "AAEC", Base64Mime),
                Data("layout", "System.Windows.Forms.ImageLayout, System.Windows.Forms", "Stretch"),
                Data("note", FileRef, @"..\Resources\note.txt;System.String, mscorlib"),
                Data("empty", Bitmap, "", Base64Mime));

            Assert.True(Run("Demo"));

            Assert.Equal(new Dictionary<string, string> { ["Demo.Properties.Resources.embedded"] = "AAECAwQF", ["Demo.Properties.Resources.referenced"] = Convert.ToBase64String(bmp) },
                ReadTable("Demo"));
            Assert.Empty(engine.Errors);
        }

        [Fact]
        public void MissingReferencedFileLogsAWarningAndSkipsOnlyThatResource()
        {
            // A reference to an absent file gives a warning naming the resource, and Execute still
            // returns true; "after" in the same file and "other" in B.resx are still taken.
            WriteResx("A.resx", Data("missing", FileRef, "gone.bmp;" + Bitmap), Data("after", Bitmap, "AAEC", Base64Mime));
            WriteResx("B.resx", Data("other", Bitmap, "AwQF", Base64Mime));

            Assert.True(Run("Demo"));

            Assert.Contains(engine.Warnings, e => e.Contains("'missing'"));
            Assert.Empty(engine.Errors);
            Assert.Equal(new Dictionary<string, string> { ["Demo.A.after"] = "AAEC", ["Demo.B.other"] = "AwQF" }, ReadTable("Demo"));
        }

        [Fact]
        public void ProjectWithoutResxGetsNoFiles()
        {
            Assert.True(Run("Demo"));

            // With no .resx, not even the obj folder is created.
            Assert.Empty(Directory.GetFiles(projectDirectory, "*", SearchOption.AllDirectories));
            Assert.Empty(engine.Errors);
        }

        private bool Run(string projectName) => new TorlerelResxMapGeneratorTask
        {
            BuildEngine = engine,
            ProjectDirectory = projectDirectory,
            ProjectObjDirectory = Path.Combine(projectDirectory, "obj"),
            ProjectName = projectName,
        }.Execute();

        private void WriteResx(string relativePath, params string[] data)
        {
            var path = Path.Combine(projectDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // No resheader entries are written, only data elements under root.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n" + string.Concat(data) + "</root>\n");
        }

        /// <summary>
        /// Values and names are inserted without escaping, so callers must pass XML-safe text.
        /// </summary>
        private static string Data(string name, string? type, string value, string? mimeType = null) =>
            $"  <data name=\"{name}\"{(type is null ? "" : $" type=\"{type}\"")}{(mimeType is null ? "" : $" mimetype=\"{mimeType}\"")}>\n    <value>{value}</value>\n  </data>\n";

        /// <summary>
        /// Matches each {"key","value"}, entry in the generated source; ToDictionary throws on a
        /// repeated key, so a duplicated table entry fails the test.
        /// </summary>
        private Dictionary<string, string> ReadTable(string projectName) =>
            Regex.Matches(File.ReadAllText(Path.Combine(projectDirectory, "obj", "TorlerelResxMapGenerator", projectName + ".ResxMap.cs")), "\\{\"([^\"]*)\",\"([^\"]*)\"\\},")
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);

        /// <summary>
        /// Records what the task logs.
        /// </summary>
        private sealed class Engine : IBuildEngine
        {
            /// <summary>
            /// Only errors and warnings are kept; messages and custom events are dropped.
            /// </summary>
            public List<string> Errors { get; } = new();
            public List<string> Warnings { get; } = new();
            public bool ContinueOnError => false;
            public int LineNumberOfTaskNode => 0;
            public int ColumnNumberOfTaskNode => 0;
            public string ProjectFileOfTaskNode => "";
            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) => false;
            public void LogCustomEvent(CustomBuildEventArgs e) { }
            public void LogErrorEvent(BuildErrorEventArgs e) => Errors.Add(e.Message ?? "");
            public void LogMessageEvent(BuildMessageEventArgs e) { }
            public void LogWarningEvent(BuildWarningEventArgs e) => Warnings.Add(e.Message ?? "");
        }
    }
}
