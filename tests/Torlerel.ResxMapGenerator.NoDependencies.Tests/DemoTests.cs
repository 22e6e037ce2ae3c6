/*
 * Finds the repository root, packs the generator, builds examples/Demo and runs it, then checks
 * its six printed lines in order. Run does each step: it starts a process in the root folder,
 * captures standard output, fails the test on a nonzero exit code and returns the output.
 */
using System.Diagnostics;
using Xunit;

namespace Torlerel.ResxMapGenerator.NoDependencies.Tests
{
    /// <summary>
    /// Packs the task, builds examples/Demo against the package and runs it, as the README's start command does.
    /// </summary>
    public class DemoTests
    {
        [Fact]
        public void DemoGetsItsImagesFromTheGeneratedTableAndItsStringsFromTheBaseClass()
        {
            var root = AppContext.BaseDirectory;
            // AppContext.BaseDirectory is the test's build output folder, so the root is found by
            // climbing one parent per pass.
            while (!File.Exists(Path.Combine(root, "src", "Torlerel.ResxMapGenerator.NoDependencies.csproj")))
                root = Path.GetDirectoryName(root)!;
            Run(root, "dotnet", "pack src -o artifacts");
            var restored = Path.Combine(root, "artifacts", "packages", "torlerel.resxmapgenerator.nodependencies");
            // Removes a copy of the package left under artifacts/packages by an earlier run before
            // the demo is built.
            if (Directory.Exists(restored))
                Directory.Delete(restored, true);
            // -nodeReuse:false keeps MSBuild from leaving worker nodes running after the build.
            Run(root, "dotnet", "build examples/Demo -nodeReuse:false");
            var exe = Path.Combine("examples", "Demo", "bin", "Debug", "net48", "Demo.exe");

            // xvfb-run -a gives mono a virtual display on a free server number, since the demo
            // creates a Windows Forms form.
            var output = Run(root, "xvfb-run", "-a mono " + exe);

            // Splitting with TrimEntries and RemoveEmptyEntries drops carriage returns and the
            // trailing blank line.
            Assert.Equal(new[]
            {
                "MainForm pictureBox1.Image: 3x2, pixel (0,0) #FFFF0000",
                "MainForm $this.Text: Demo form",
                "Table has MainForm pictureBox1.Image: True",
                "Resources Logo: 4x3, pixel (0,0) #FF0000FF",
                "Table has Resources Logo: True",
                "Resources Greeting: Hello from Resources.resx",
            }, output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        }

        private static string Run(string directory, string fileName, string arguments)
        {
            using var process = Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = directory,
                RedirectStandardOutput = true,
            })!;
            // Output is read to the end before waiting, so a full pipe cannot stall the child
            // process.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, fileName + " " + arguments + " failed:\n" + output);
            return output;
        }
    }
}
