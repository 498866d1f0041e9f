/*
 * Creates a FileInputMonitorSabre at startup, then blocks on console input so the process stays
 * alive until a line is entered, and holds a guarded dispose pattern for one handle.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace SabreTourMonitoring
{
    internal class Program
    {
        static void Main(string[] args)
        {

            var p = new FileInputMonitorSabre();
            Console.ReadLine();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls return here.
            if (disposed) return;
            if (disposing)
            {
                handle.Dispose();
            }
            disposed = true;
        }

        private bool disposed = false;
        private SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);
    }
}
