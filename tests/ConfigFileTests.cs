/*
 * Exercises ConfigFile through its public calls, each time opening a second instance on the same
 * path or reading the raw XML to prove what reached disk. Covers typed options and their defaults,
 * window placement saved on drag end and state change then restored, saves held back by nested
 * updates, the file found from company and product names, and files that are missing or
 * incomplete. xUnit builds a new instance per test, so each test gets its own empty temporary
 * folder, which Dispose removes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

// These tests change the current folder and the environment, and create forms: none may run beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConfigFiles.Tests
{
    public class ConfigFileTests : IDisposable
    {
        /// <summary>
        /// A Guid in the name keeps the folder apart from any left by other runs.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ConfigFilesTests-" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public ConfigFileTests()
        {
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "test.xml");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // A form whose drag end and resize can be raised as the window manager raises them.
        private class TestForm : Form
        {
            public TestForm()
            {
                Name = "MainForm";
                // Manual placement lets bounds set in code or restored from the file stand when
                // the form is shown.
                StartPosition = FormStartPosition.Manual;
            }

            public void EndDrag()
            {
                // ResizeEnd is the event that follows a finished move or resize drag.
                OnResizeEnd(EventArgs.Empty);
            }

            public void RaiseResize()
            {
                OnResize(EventArgs.Empty);
            }
        }

        [Fact]
        public void TypedOptionsAreKeptInTheFile()
        {
            DateTime when = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            ConfigFile config = new ConfigFile(file);
            config.SetOption("text", "hello");
            config.SetOption("count", 42);
            config.SetOption("flag", true);
            config.SetOption("when", when);
            config.SetOption("ratio", 2.5);
            config.SetOption("gone", "soon");
            config.DeleteOption("gone");

            // A fresh instance reads only what the first one saved to the file.
            ConfigFile next = new ConfigFile(file);
            Assert.Equal("hello", next.GetOption("text", "none"));
            Assert.Equal(42, next.GetOption("count", 0));
            Assert.True(next.GetOption("flag", false));
            Assert.Equal(when, next.GetOption("when", DateTime.MinValue));
            Assert.Equal(2.5, next.GetOption("ratio", 0.0));
            Assert.Equal("default", next.GetOption("gone", "default"));
            Assert.Equal(7, next.GetOption("missing", 7));
            // A stored value that does not parse as the default's type yields the default, here
            // "hello" read as int, bool, DateTime and double.
            Assert.Equal(3, next.GetOption("text", 3));
            Assert.False(next.GetOption("text", false));
            Assert.Equal(DateTime.MaxValue, next.GetOption("text", DateTime.MaxValue));
            Assert.Equal(1.5, next.GetOption("text", 1.5));
        }

        [Fact]
        public void WindowPlacementIsRemembered()
        {
            using (TestForm form = new TestForm())
            {
                new ConfigFile(file).AddForm(form);
                // Resizing while in Normal state, without a drag end, is expected to leave the
                // file unwritten.
                form.Width += 50;
                form.RaiseResize();
                Assert.False(File.Exists(file));

                form.SetDesktopBounds(120, 130, 400, 300);
                form.EndDrag();
                Assert.Contains("left=\"120\"", File.ReadAllText(file));

                form.WindowState = FormWindowState.Maximized;
                form.RaiseResize();
                Assert.Contains("state=\"Maximized\"", File.ReadAllText(file));
                // Width changed while maximized must not replace the saved normal width of 400.
                form.Width = 900;
                form.EndDrag();
                Assert.Contains("width=\"400\"", File.ReadAllText(file));
            }

            using (TestForm form = new TestForm())
            {
                new ConfigFile(file).AddForm(form);
                Assert.Equal(FormWindowState.Maximized, form.WindowState);
                // The restored bounds show only once the form leaves the maximized state.
                form.WindowState = FormWindowState.Normal;
                Assert.Equal(new Rectangle(120, 130, 400, 300), form.DesktopBounds);
            }
        }

        [Fact]
        public void SavingIsHeldBackUntilTheLastEndUpdate()
        {
            ConfigFile config = new ConfigFile(file);
            config.BeginUpdate();
            config.BeginUpdate();
            config.SetOption("count", 1);
            // Two BeginUpdate calls need two EndUpdate calls; after the first, nothing is written
            // yet.
            config.EndUpdate();
            Assert.False(File.Exists(file));

            config.EndUpdate();
            Assert.Equal(1, new ConfigFile(file).GetOption("count", 0));
        }

        [Fact]
        public void CompanyAndProductFindTheFile()
        {
            string oldFolder = Environment.CurrentDirectory;
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            try
            {
                // Mono takes the user's application-data folder from XDG_CONFIG_HOME.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "appdata"));
                // No config.xml exists in this folder yet, so the per-user folder is used.
                Environment.CurrentDirectory = dir;
                ConfigFile perUser = new ConfigFile("Company", "Product");
                perUser.SetOption("where", "user");
                Assert.True(File.Exists(Path.Combine(dir, "appdata", "Company", "Product", "config.xml")));

                // A config.xml in the current folder is then preferred over the per-user one.
                File.WriteAllText("config.xml", "<config><options><option name=\"where\" value=\"here\" /></options></config>");
                Assert.Equal("here", new ConfigFile("Company", "Product").GetOption("where", "none"));
            }
            finally
            {
                // Restored in finally so later tests see the original folder and variable.
                Environment.CurrentDirectory = oldFolder;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            }
        }

        [Fact]
        public void MissingOrBrokenFilesLoadWithoutThrowing()
        {
            Assert.Equal("none", new ConfigFile(file).GetOption("any", "none"));

            // A form entry with only left set; the test passes if AddForm does not throw.
            File.WriteAllText(file, "<config><forms><form name=\"MainForm\" left=\"1\" /></forms></config>");
            using (TestForm form = new TestForm())
                new ConfigFile(file).AddForm(form);
        }
    }
}
