/*
 * Checks that logging an error with a nested exception writes two Error-level entries, each
 * prefixed with the user: the message with the outer exception, then a note naming the outer type
 * with the inner exception.
 */
using System;
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using Logger;
using Xunit;

namespace SideBar.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void ErrorWithInnerExceptionLogsBothEntries()
        {
            LoggerWrapper.LogError(typeof(LoggerTests), "Saving failed.", new IOException("disk", new UnauthorizedAccessException("denied")));

            // Single fails unless exactly one MemoryAppender is configured on the logging
            // assembly's repository.
            var memory = LogManager.GetRepository(typeof(LoggerWrapper).Assembly).GetAppenders().OfType<MemoryAppender>().Single();
            // Filtering by this class's logger name excludes entries from other loggers held in
            // the same appender.
            var entries = memory.GetEvents().Where(e => e.LoggerName == typeof(LoggerTests).FullName).ToArray();
            Assert.Equal(2, entries.Length);
            Assert.Matches(@"^User: .+\. Saving failed\.$", entries[0].RenderedMessage);
            Assert.IsType<IOException>(entries[0].ExceptionObject);
            Assert.Matches(@"^User: .+\. Inner exception to: IOException$", entries[1].RenderedMessage);
            Assert.IsType<UnauthorizedAccessException>(entries[1].ExceptionObject);
            Assert.All(entries, e => Assert.Equal(log4net.Core.Level.Error, e.Level));
        }
    }
}
