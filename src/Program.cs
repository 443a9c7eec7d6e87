/*
 * Compresses one file to gzip beside it, or restores a .gz file to the same name without its
 * extension, depending on how many arguments are given. One argument means compress; with two, the
 * first must be -decompress and the second is the archive. Problems are printed to the console and
 * signalled by setting the process exit code to -1, since Main returns void and cannot return a
 * status.
 */
using System;
using System.IO;
using System.IO.Compression;
namespace irdbgz
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any other count prints usage and exits with -1; for example, no arguments or three
            // arguments both end here.
            if (args.Length == 0 || args.Length > 2)
            {
                Console.WriteLine("@irdbgz requires one or two parameters.");
                Console.WriteLine("To compress a file:");
                Console.WriteLine(@"irdbgz data\northwind.irdb");
                Console.WriteLine("");
                Console.WriteLine("To decompress a file:");
                Console.WriteLine(@"irdbgz -decompress data\northwind.irdb.gz");
                System.Environment.ExitCode = -1;
                return;
            }

            #region compress
            if (args.Length == 1)
            {
                // Compress a file
                string sourceFileName = args[0];
                // This check runs before the try block, so a missing file gets a short message
                // instead of an exception message and stack trace.
                if (!File.Exists(sourceFileName))
                {
                    Console.WriteLine("File " + sourceFileName + " does not exist.");
                    System.Environment.ExitCode = -1;
                    return;
                }
                try
                {
                    FileInfo inputFileInfo = new FileInfo(sourceFileName);
                    // This comparison is case-sensitive, unlike the decompress check, so only a
                    // lowercase .gz extension is refused here.
                    if (inputFileInfo.Extension != ".gz")
                    {
                        using (FileStream originalFileStream = inputFileInfo.OpenRead())
                        {
                            // File.Create truncates any existing archive with the same name, so
                            // compressing again replaces the old .gz file.
                            using (FileStream compressedFileStream = File.Create(inputFileInfo.FullName + ".gz"))
                            {
                                using (GZipStream compressionStream = new GZipStream(compressedFileStream,
                                    CompressionMode.Compress))
                                {
                                    originalFileStream.CopyTo(compressionStream);

                                }
                            }
                            // This runs only after the GZip and output streams are disposed, which
                            // writes the final compressed block and trailer, so Length reports the
                            // size of the finished archive.
                            FileInfo compressedFileInfo = new FileInfo(inputFileInfo.FullName + ".gz");
                            Console.WriteLine("Compressed {0} from {1} to {2} bytes.",
                              inputFileInfo.Name, inputFileInfo.Length.ToString(), compressedFileInfo.Length.ToString());
                        }
                    }
                    else
                        Console.WriteLine("Cannot compress a .gz file");
                }
                catch (Exception ex)
                {
                    // Errors during compression or decompression are printed and set exit code -1,
                    // like the argument and missing-file checks.
                    Console.WriteLine("Error trying to compress file " + sourceFileName);
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                    System.Environment.ExitCode = -1;
                }
            }
            #endregion compress

            #region decompress
            else if (args.Length == 2)
            {
                string option = args[0];
                // The final argument true makes the match ignore case, so -Decompress or
                // -DECOMPRESS are also accepted.
                if (String.Compare(option, "-decompress",true) != 0)
                {
                    Console.WriteLine("To decompress a file, use -decompress as the first parameter.");
                    System.Environment.ExitCode = -1;
                    return;
                }
                string sourceFileName = args[1];
                if (!File.Exists(sourceFileName))
                {
                    Console.WriteLine("File " + sourceFileName + " does not exist.");
                    System.Environment.ExitCode = -1;
                    return;
                }
                // Only a .gz file (in any case) is restored, so no sibling or the input itself is overwritten.
                if (String.Compare(Path.GetExtension(sourceFileName), ".gz", true) != 0)
                {
                    Console.WriteLine("Cannot decompress a file that is not .gz");
                    System.Environment.ExitCode = -1;
                    return;
                }
                try
                {
                    FileInfo inputFileInfo = new FileInfo(sourceFileName);

                    using (FileStream originalFileStream = inputFileInfo.OpenRead())
                    {
                        string currentFileName = inputFileInfo.FullName;
                        // Strips the .gz extension, so "northwind.irdb.gz" restores to
                        // "northwind.irdb" beside it.
                        string newFileName = currentFileName.Remove(currentFileName.Length - inputFileInfo.Extension.Length);

                        // This overwrites any existing file with the restored name; for
                        // data\northwind.irdb.gz that file is data\northwind.irdb.
                        using (FileStream decompressedFileStream = File.Create(newFileName))
                        {
                            // The archive is read through the decompressor, and the restored bytes
                            // are copied to the new file in one pass.
                            using (GZipStream decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                            {
                                decompressionStream.CopyTo(decompressedFileStream);
                                Console.WriteLine("Decompressed: {0}", inputFileInfo.Name);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the compress branch, only the message and stack trace are printed,
                    // without naming the file.
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                    System.Environment.ExitCode = -1;
                }
            }
            #endregion decompress
        }
    }
}
