/*
 * Tests WebRequestHelper against a small HTTP server that the constructor starts on a background
 * thread, on a loopback port that the system picks. Serve reads the request line and skips the
 * headers. It answers two known paths with fixed bodies and every other path with 404, and sends
 * each body in two writes 200 ms apart. Dispose stops the listener, which ends Serve through its
 * catch, and deletes the download path. The tests cover the lines of a list file, a download that
 * writes once to a path, and an address where nothing listens.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Pelleren.Support;
using Xunit;

namespace Pelleren.Tests
{
    /// <summary>
    /// The client of library update and Check for updates, against a server on 127.0.0.1 that the
    /// test starts.
    /// </summary>
    public class WebRequestHelperTests : IDisposable
    {
        /// <summary>
        /// The bytes include 0x00 and 0xFF, so only an exact byte copy matches them after the
        /// download.
        /// </summary>
        private static readonly byte[] LibraryBytes = { 0x00, 0x01, 0xAC, 0xFF, 0x42 };

        /// <summary>
        /// Port 0 lets the system choose a free port. The constructor reads that port back from
        /// LocalEndpoint.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string baseUrl;
        /// <summary>
        /// The name is unique and no file is created up front, so the first DownloadFile finds the
        /// path empty.
        /// </summary>
        private readonly string localPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mdb");

        public WebRequestHelperTests()
        {
            this.listener.Start();
            // The base URL ends with a slash, so the tests append paths without a leading one.
            this.baseUrl = "http://127.0.0.1:" + ((IPEndPoint)this.listener.LocalEndpoint).Port + "/";
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.listener.Stop();
            File.Delete(this.localPath);
        }

        /// <summary>
        /// Binds port 0, notes the port it got and releases it, so the address built from it has no
        /// listener when the test connects.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Answers each GET with the file of that path, or 404, and closes the connection.
        /// </summary>
        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = this.listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        // A request line such as GET /path HTTP/1.1 splits on spaces, and the
                        // second token is the path.
                        string name = reader.ReadLine().Split(' ')[1];
                        // Reads header lines up to the empty line that ends them, before the
                        // response is written.
                        while (reader.ReadLine() != "")
                        {
                        }

                        // Any other path gets an empty body, and the empty body is what selects
                        // the 404 status line below.
                        byte[] body = name == "/Resources/Library/LibraryList.conf" ? Encoding.UTF8.GetBytes("V900_288.mdb\nV900_289.mdb\n")
                            : name == "/Resources/Library/V900_289.mdb" ? LibraryBytes
                            : new byte[0];
                        byte[] head = Encoding.ASCII.GetBytes((body.Length > 0 ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                            + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        // The body goes out in two pieces, split after its first line, as a
                        // network may deliver it.
                        int firstLine = Array.IndexOf(body, (byte)'\n') + 1;
                        // For the list body, firstLine is 13, the length of V900_288.mdb plus its
                        // newline. LibraryBytes has no 0x0A, so IndexOf gives -1, firstLine is 0
                        // and all five bytes go in the second write.
                        stream.Write(body, 0, firstLine);
                        // The pause makes the client see the body in two reads rather than one.
                        Thread.Sleep(200);
                        stream.Write(body, firstLine, body.Length - firstLine);
                    }
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        [Fact]
        public void GetArrReadsEachLineOfAListFileThatArrivesInPieces()
        {
            WebRequestHelper webreader = new WebRequestHelper(this.baseUrl + "Resources/Library/LibraryList.conf");

            // responseFlag is set when the request got a response.
            Assert.True(webreader.responseFlag);
            // GetArr puts a comma after each line, the last included. A name that was cut across
            // the two deliveries would break the expected string.
            Assert.Equal("V900_288.mdb,V900_289.mdb,", webreader.GetArr());
        }

        [Fact]
        public void DownloadFileWritesOnceToAPath()
        {
            string url = this.baseUrl + "Resources/Library/V900_289.mdb";
            WebRequestHelper webreader = new WebRequestHelper(url);

            webreader.DownloadFile(url, this.localPath);

            Assert.Equal(LibraryBytes, File.ReadAllBytes(this.localPath));
            // A second download to a path that now exists is expected to throw IOException rather
            // than overwrite the file.
            Assert.Throws<IOException>(() => webreader.DownloadFile(url, this.localPath));
        }

        [Fact]
        public void AddressWhereNothingListensGivesNoResponseAndAMessage()
        {
            WebRequestHelper webreader = new WebRequestHelper("http://127.0.0.1:" + FreePort() + "/Resources/Application/ApplicationList.conf");

            Assert.False(webreader.responseFlag);
            // With no response, webErrorMessage is expected to hold some text.
            Assert.NotEqual("", webreader.webErrorMessage);
        }
    }
}
