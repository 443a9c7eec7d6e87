/*
 * Tests a command-line gzip tool by loading the "irdbgz" assembly and invoking its entry point
 * in-process, capturing the console text and exit code each call produces. Test inputs go into a
 * temporary folder that is deleted with its contents on dispose. The tests cover a
 * compress-then-decompress round trip, refusals of bad input, and the usage message.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace irdbgz.Tests
{
    // Console output and Environment.ExitCode are process-wide, so every test stays in this one class.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("irdbgz-").FullName;

        public void Dispose() => Directory.Delete(folder, true);

        private static (string Output, int ExitCode) Run(params string[] args)
        {
            // Console.Out is restored in the finally block, so a throwing entry point cannot leave
            // later tests writing into this StringWriter.
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The args array is wrapped in an object[] so it binds as Main's single string[]
                // parameter instead of being spread as the argument list.
                Assembly.Load("irdbgz").EntryPoint!.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            // The exit code persists between runs, so it is reset to 0. Otherwise a -1 from one
            // run would show up in a later run that never sets it, such as the .gz refusal that
            // expects 0.
            int exitCode = Environment.ExitCode;
            Environment.ExitCode = 0;
            return (output.ToString(), exitCode);
        }

        [Fact]
        public void CompressThenDecompressRestoresTheOriginalBytes()
        {
            string file = Path.Combine(folder, "data.irdb");
            File.WriteAllText(file, "first line\nsecond line\nsecond line\nthird line\n");
            byte[] original = File.ReadAllBytes(file);

            var compressed = Run(file);
            Assert.Equal(0, compressed.ExitCode);
            Assert.Equal($"Compressed data.irdb from {original.Length} to {new FileInfo(file + ".gz").Length} bytes.\n",
                compressed.Output);

            // Deleting the source first proves that decompression recreated it.
            File.Delete(file);
            var decompressed = Run("-Decompress", file + ".gz");
            Assert.Equal(0, decompressed.ExitCode);
            Assert.Equal("Decompressed: data.irdb.gz\n", decompressed.Output);
            Assert.Equal(original, File.ReadAllBytes(file));
        }

        [Fact]
        public void CompressRefusesAMissingFileAndAGzFile()
        {
            string missing = Path.Combine(folder, "missing.txt");
            Assert.Equal(($"File {missing} does not exist.\n", -1), Run(missing));

            string gz = Path.Combine(folder, "already.gz");
            File.WriteAllText(gz, "x");
            // This refusal expects exit code 0, unlike the others, and no .gz.gz file is written.
            Assert.Equal(("Cannot compress a .gz file\n", 0), Run(gz));
            Assert.False(File.Exists(gz + ".gz"));
        }

        [Fact]
        public void DecompressRefusesAWrongOptionAMissingFileAndDataThatIsNotGzip()
        {
            string notGzip = Path.Combine(folder, "plain.txt.gz");
            File.WriteAllText(notGzip, "this is not gzip data");

            Assert.Equal(("To decompress a file, use -decompress as the first parameter.\n", -1), Run("-compress", notGzip));

            string missing = Path.Combine(folder, "missing.gz");
            Assert.Equal(($"File {missing} does not exist.\n", -1), Run("-decompress", missing));

            string notGz = Path.Combine(folder, "plain.txt"), sibling = Path.Combine(folder, "plain");
            File.WriteAllText(notGz, "x");
            File.WriteAllText(sibling, "keep");
            // The sibling "plain" is checked afterwards to show the refusal did not overwrite it.
            Assert.Equal(("Cannot decompress a file that is not .gz\n", -1), Run("-decompress", notGz));
            Assert.Equal("keep", File.ReadAllText(sibling));

            // Only the absence of the success line and some printed message are checked, not the
            // exact error text.
            var (output, exitCode) = Run("-decompress", notGzip);
            Assert.Equal(-1, exitCode);
            Assert.DoesNotContain("Decompressed", output);
            Assert.NotEmpty(output);
        }

        [Fact]
        public void NoParameterOrMoreThanTwoPrintsTheUsage()
        {
            // Both zero arguments and three arguments must print the usage, which is only
            // prefix-matched.
            foreach (string[] args in new[] { new string[0], new[] { "-decompress", "a.gz", "b.gz" } })
            {
                var (output, exitCode) = Run(args);
                Assert.StartsWith("@irdbgz requires one or two parameters.\n", output);
                Assert.Equal(-1, exitCode);
            }
        }
    }
}
