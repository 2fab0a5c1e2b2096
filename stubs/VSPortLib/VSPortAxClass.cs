// Stand-in for the virtual serial port driver's control (VSPortLib.VSPortAxClass), which is not
// on these machines. A port is a pseudo-terminal: a symbolic link named after the port (COM5) in
// the folder that VIRTUAL_PORTS_DIR names (default: a folder in the temp directory) leads to its
// slave side, which a serial application opens as its serial port. Only the members that the
// program calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace VSPortLib
{
    public class VSPortAxClass
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1, TCSANOW = 0;

        private readonly object syncRoot = new object();
        private readonly List<byte> inBuffer = new List<byte>();
        private int masterFd = -1, slaveFd = -1, baudrate = 9600;
        private string link;

        /// <summary> Raised with InCount when bytes from the application have arrived. </summary>
        public event Action<int> OnRxChar;

        private static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("VIRTUAL_PORTS_DIR");
                if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Path.GetTempPath(), "virtual-ports");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary> The live ports of the folder, whichever process made them; a link whose pty is gone is not one. </summary>
        private static string[] LivePorts
        {
            get { return Directory.GetFiles(Folder).Where(link => 0 == access(link, 0)).Select(Path.GetFileName).OrderBy(n => n).ToArray(); }
        }

        public bool IsCreated { get { lock (syncRoot) return null != link; } }

        public int CountVirtualPort { get { return LivePorts.Length; } }

        public string EnumVirtualPort(int index) { return LivePorts[index]; }

        public bool CreatePort(string name)
        {
            lock (syncRoot)
            {
                string path = Path.Combine(Folder, name);
                if (null != link || LivePorts.Contains(name)) return false;
                int master = posix_openpt(O_RDWR | O_NOCTTY);
                if (master < 0) return false;
                int slave = grantpt(master) == 0 && unlockpt(master) == 0 ? open(Marshal.PtrToStringAnsi(ptsname(master)), O_RDWR | O_NOCTTY) : -1;
                if (slave < 0) { close(master); return false; }
                // Raw mode: no echo and no line-end translation, as on a real serial line.
                byte[] termios = new byte[256];
                tcgetattr(slave, termios);
                cfmakeraw(termios);
                tcsetattr(slave, TCSANOW, termios);
                File.Delete(path);
                if (symlink(Marshal.PtrToStringAnsi(ptsname(master)), path) != 0) { close(slave); close(master); return false; }
                masterFd = master;
                slaveFd = slave;
                link = path;
                new Thread(() => ReadLoop(master, slave)) { IsBackground = true }.Start();
                return true;
            }
        }

        public void DeletePort()
        {
            lock (syncRoot)
            {
                if (null == link) return;
                File.Delete(link);
                link = null;
                // The reader thread closes both sides once it sees that the port is gone.
                masterFd = slaveFd = -1;
                inBuffer.Clear();
            }
        }

        /// <summary> Applied to the pty's line speed while a port exists, ignored while none does. </summary>
        public int Baudrate
        {
            get { return baudrate; }
            set { lock (syncRoot) { baudrate = value; ApplyBaudrate(); } }
        }

        public int InCount { get { lock (syncRoot) return inBuffer.Count; } }

        public byte[] ReadArray(int count)
        {
            lock (syncRoot)
            {
                byte[] result = inBuffer.Take(count).ToArray();
                inBuffer.RemoveRange(0, result.Length);
                return result;
            }
        }

        public int WriteArray(byte[] data)
        {
            lock (syncRoot)
            {
                if (masterFd < 0) return 0;
                int written = (int)write(masterFd, data, (IntPtr)data.Length);
                return written < 0 ? 0 : written;
            }
        }

        private void ApplyBaudrate()
        {
            if (slaveFd < 0) return;
            byte[] termios = new byte[256];
            tcgetattr(slaveFd, termios);
            cfsetspeed(termios, (uint)baudrate);
            tcsetattr(slaveFd, TCSANOW, termios);
        }

        private void ReadLoop(int master, int slave)
        {
            byte[] buffer = new byte[4096];
            int[] pollFd = new int[] { master, POLLIN };
            while (true)
            {
                lock (syncRoot)
                {
                    if (masterFd != master) break;
                }
                if (poll(pollFd, (UIntPtr)1, 100) <= 0) continue;
                int count = (int)read(master, buffer, (IntPtr)buffer.Length);
                if (count <= 0) { Thread.Sleep(10); continue; }
                int inCount;
                lock (syncRoot)
                {
                    if (masterFd != master) break;
                    inBuffer.AddRange(buffer.Take(count));
                    inCount = inBuffer.Count;
                }
                Action<int> handler = OnRxChar;
                if (null != handler) handler(inCount);
            }
            close(slave);
            close(master);
        }

        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int access(string path, int mode);
        [DllImport("libc")] private static extern int symlink(string target, string path);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int poll(int[] fds, UIntPtr count, int timeout);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int cfsetspeed(byte[] termios, uint speed);
    }
}
