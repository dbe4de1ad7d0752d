/*
 * Exercises Logger on temporary files. write keeps only entries at or above logLevel, each line
 * ending in " : [LEVEL] [source] text". Message writes its header only when it creates the file.
 */
using System.IO;
using Ingenious.LoggerLibrary;
using Xunit;

namespace LoginReportLite.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void WriteKeepsLevelsAtOrAboveTheThreshold()
        {
            // With a WARN threshold, DEBUG and INFO fall below it, so only two of the four calls
            // write a line.
            var logger = new Logger { strLogFileName = Path.GetTempFileName(), logLevel = LogLevel.WARN };
            logger.write(LogLevel.DEBUG, "Test", "d");
            logger.write(LogLevel.INFO, "Test", "i");
            logger.write(LogLevel.WARN, "Test", "w");
            logger.write(LogLevel.ERROR, "Test", "e");

            string[] lines = File.ReadAllLines(logger.strLogFileName);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" : [WARN] [Test] w", lines[0]);
            Assert.EndsWith(" : [ERROR] [Test] e", lines[1]);
        }

        [Fact]
        public void MessageWritesTheHeaderOnlyWhenItCreatesTheFile()
        {
            string file = Path.GetTempFileName();
            // GetTempFileName creates the file, so it is deleted here to let the first Message
            // create it and write the header.
            File.Delete(file);
            var logger = new Logger { strLogFileName = file };
            logger.Message("header", "one");
            logger.Message("header", "two");

            Assert.Equal(new[] { "header", "one", "two" }, File.ReadAllLines(file));
        }
    }
}
