/*
 * Gives the process a console for text output: CreateOrAttach finds the process that owns the
 * foreground window and attaches to its console if it is a known shell, and otherwise allocates a
 * new one. Both constructors throw a Win32Exception when their native call fails. Dispose frees
 * the console once, and the finalizer calls it as a fallback.
 */
namespace Eldenia.Bugle.Agent
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;

    public sealed class ConsoleHandle : IDisposable
    {
        /// <summary>
        /// Set only when AllocConsole or AttachConsole succeeded; Dispose checks it so FreeConsole
        /// runs at most once per instance.
        /// </summary>
        bool allocated;

        public ConsoleHandle()
        {
            this.allocated = NativeMethods.AllocConsole();
            if (!this.allocated)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public ConsoleHandle(Process process)
        {
            if (process == null)
            {
                throw new ArgumentNullException("process");
            }

            this.allocated = NativeMethods.AttachConsole(process.Id);
            if (!this.allocated)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        ~ConsoleHandle()
        {
            this.Dispose();
        }

        public static ConsoleHandle CreateOrAttach()
        {
            try
            {
                var windowHandle = NativeMethods.GetForegroundWindow();
                var processIdentifier = 0;
                // Fills processIdentifier with the id of the process that owns the foreground
                // window; the return value is not used.
                NativeMethods.GetWindowThreadProcessId(windowHandle, ref processIdentifier);
                using (var parentProcess = Process.GetProcessById(processIdentifier))
                {
                    // ProcessName has no extension and is lowercased before the check, so
                    // "PowerShell" matches "powershell".
                    var allowed = new[] { "cmd", "powershell", "far" };
                    if (allowed.Contains(parentProcess.ProcessName.ToLowerInvariant()))
                    {
                        return new ConsoleHandle(parentProcess);
                    }

                    return new ConsoleHandle();
                }
            }
            catch (Win32Exception)
            {
                // A Win32Exception means a constructor's native call failed, so it is passed on
                // instead of trying again.
                throw;
            }
            catch (Exception)
            {
                // Any other error while finding the window's process falls back to a new console.
                return new ConsoleHandle();
            }
        }

        public void Dispose()
        {
            if (this.allocated)
            {
                NativeMethods.FreeConsole();
                this.allocated = false;
                // Finalization is suppressed only after a real release; a second Dispose call does
                // nothing.
                GC.SuppressFinalize(this);
            }
        }

        private static class NativeMethods
        {
            #region Methods

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool AllocConsole();

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool AttachConsole(int dwProcessId);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool FreeConsole();

            [DllImport("user32.dll")]
            public static extern IntPtr GetForegroundWindow();

            [DllImport("user32.dll", SetLastError = true)]
            public static extern uint GetWindowThreadProcessId(IntPtr hWnd, 
                                                               ref int processId);

            #endregion Methods
        }
    }
}
