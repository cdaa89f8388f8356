using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GroupOffice.attchFile;
using GroupOffice.AttchFile.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Define;
using GroupOffice.Util;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// Attachments as AttachImageMgt and AttachFileWindow use them: AttachListPager reads the stand-in's
    /// attachment list page by page, AttachDownloadQueue downloads into the download folder. Alice (1001) sends the
    /// files to Bob (1002) through ChatWorker.
    /// </summary>
    [Collection("program")]
    public class AttachTests : IDisposable
    {
        private readonly StandInServer server;
        /// <summary>
        /// A fresh folder per test instance keeps each run's source and download files apart from
        /// earlier runs.
        /// </summary>
        private readonly string folder = Path.Combine(TestEnvironment.DataHome, "attach-" + Guid.NewGuid().ToString("N"));

        public AttachTests()
        {
            server = TestEnvironment.StartServer();
            Assert.Equal(GOExCode.SUCCESS, TestEnvironment.Login("alice", "alice-pw").code);
            // The sends below name 1001 as the sender, so the signed-in user's id is set to match.
            ApplicationCommonData.data.My.UserId = "1001";
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            server.Stop();
        }

        private static byte[] Png(int width, int height, Color color)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(color);
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Sends a file as the chat window does (ChatWorker.SendFileCommand) to the 1:1 chat with 1002.
        /// </summary>
        private void Send(string name, byte[] bytes)
        {
            // Each file gets its own directory, so the same name can be sent twice with different
            // bytes without writing over an earlier source path.
            string dir = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, bytes);
            CommandResultTO sent = TestEnvironment.Wait<CommandResultTO>(done =>
            {
                ChatWorker worker = new ChatWorker();
                worker.CommandComplete += r => done(r);
                worker.SendFileCommand(ChatType.single, "1002", "1001", path, name);
            });
            Assert.Equal(GOExCode.SUCCESS, sent.code);
        }

        /// <summary>
        /// One page of the pager (start: FirstPage or NextPage); the result code is checked.
        /// </summary>
        private static List<AttachFileSpeech> Page(AttachListPager pager, Action<AttachListPager> start)
        {
            Tuple<CommandResultTO, List<AttachFileSpeech>> page = TestEnvironment.Wait<Tuple<CommandResultTO, List<AttachFileSpeech>>>(done =>
            {
                // Starts as null so the handler can refer to itself and unsubscribe.
                AttachListPager.DelegatePageLoaded loaded = null;
                loaded = (result, items) =>
                {
                    // Unsubscribes before completing, so a later FirstPage or NextPage on the same
                    // pager does not call back into a Wait that has already finished.
                    pager.PageLoaded -= loaded;
                    done(Tuple.Create(result, items));
                };
                pager.PageLoaded += loaded;
                start(pager);
            });
            Assert.Equal(GOExCode.SUCCESS, page.Item1.code);
            return page.Item2;
        }

        [Fact]
        public void AttachListPagesNewestFirstAndKeepsTheOrder()
        {
            // Five images are sent, with a text file after the third. The image pager must skip
            // the text file, and the file pager must return only it.
            for (int i = 1; i <= 5; i++)
            {
                Send("photo" + i + ".png", Png(300 + i, 200, Color.FromArgb(40 * i, 90, 200)));
                if (i == 3) Send("notes.txt", new byte[] { 1, 2, 3 });
            }

            // With a page size of 2, five images come back as pages of 2, 2 and 1. IsLastPage
            // turns true only after the third page.
            AttachListPager pager = new AttachListPager(ChatWorker.FILETYPE_IMAGE, 2);
            List<AttachFileSpeech> all = new List<AttachFileSpeech>();
            all.AddRange(Page(pager, p => p.FirstPage(ChatType.single, "1002", "1001")));
            Assert.Equal(2, all.Count);
            Assert.False(pager.IsLastPage);
            all.AddRange(Page(pager, p => p.NextPage(ChatType.single, "1002", "1001")));
            Assert.False(pager.IsLastPage);
            all.AddRange(Page(pager, p => p.NextPage(ChatType.single, "1002", "1001")));
            Assert.True(pager.IsLastPage);

            // Newest first across page boundaries, with nothing repeated or dropped between pages.
            Assert.Equal(new[] { "photo5.png", "photo4.png", "photo3.png", "photo2.png", "photo1.png" }, all.Select(a => a.uploadFile.attName));
            Assert.All(all, a =>
            {
                Assert.Equal(ChatType.single, a.chatType);
                Assert.Equal("1002", a.chatSeq);
                Assert.Equal("1001", a.chatUserSeq);
                Assert.Null(a.FocusState);
                Assert.Equal(FileDownUploadStatus.DownloadReady, a.uploadFile.uploadStatus);
                Assert.Equal(server.BaseUrl + StandInServer.UrlThumbnails + "/" + a.uploadFile.attId + ".png", a.uploadFile.photoSmallFullPath);
            });

            // the thumbnail, fetched as ThumbnailConvert does, is the image scaled down
            string url = all[0].uploadFile.photoSmallFullPath;
            string thumbnail = Path.Combine(FileUtil.GetApplicationThumnailPath(), StringUtil.getFileNameExtractFromUrl(url));
            DownloadFileTO fetched = TestEnvironment.Wait<DownloadFileTO>(done =>
            {
                ServerData serverData = new ServerData();
                serverData.delegateServerData += obj => done(obj as DownloadFileTO);
                serverData.DownloadFile(StringUtil.getSubExtractFromUrl(url), thumbnail, new DownloadFileTO());
            });
            Assert.Equal(GOExCode.SUCCESS, fetched.code);
            Assert.True(FileUtil.isValidationImageFile(thumbnail));
            using (Image image = Image.FromFile(thumbnail))
                Assert.Equal(140, Math.Max(image.Width, image.Height));

            AttachListPager files = new AttachListPager(ChatWorker.FILETYPE_FILE, 2);
            AttachFileSpeech file = Page(files, p => p.FirstPage(ChatType.single, "1002", "1001")).Single();
            Assert.Equal("notes.txt", file.uploadFile.attName);
            Assert.Null(file.uploadFile.photoSmallFullPath);
            Assert.True(files.IsLastPage);

            // After paging to the end, FirstPage starts again from the newest image.
            Assert.Equal(new[] { "photo5.png", "photo4.png" }, Page(pager, p => p.FirstPage(ChatType.single, "1002", "1001")).Select(a => a.uploadFile.attName));
        }

        [Fact]
        public void DownloadOfSelectedImagesLandsEachFileOnce()
        {
            string downloads = Path.Combine(folder, "downloads");
            ApplicationConfigData.GetConfig().SetDownloadPath(downloads);
            // "older" and "newer" share a file name, so the second download must not overwrite the
            // first.
            byte[] older = Png(64, 64, Color.Red), other = Png(80, 40, Color.Green), newer = Png(32, 32, Color.Blue);
            Send("same.png", older);
            Send("other.png", other);
            Send("same.png", newer);

            List<AttachFileSpeech> selected = Page(new AttachListPager(ChatWorker.FILETYPE_IMAGE, 10), p => p.FirstPage(ChatType.single, "1002", "1001"));
            // attId 999 does not exist on the server, so this entry ends in DownloadFail. The
            // queue still has to go on past it.
            AttachFileSpeech gone = new AttachFileSpeech() { uploadFile = new AttachFileFileEntity() { attId = "999", attName = "gone.png", attSize = "1" } };
            selected.Add(gone);

            AttachDownloadQueue queue = new AttachDownloadQueue();
            BlockingCollection<Tuple<AttachFileSpeech, FileDownUploadStatus>> statuses = new BlockingCollection<Tuple<AttachFileSpeech, FileDownUploadStatus>>();
            queue.DownloadStatusChanged += item => statuses.Add(Tuple.Create(item, item.uploadFile.uploadStatus));
            // The first two entries are queued a second time. The duplicates are dropped, so each
            // file is downloaded only once.
            queue.EnQueue(selected.Concat(new[] { selected[0], selected[1] }).ToList());

            List<Tuple<AttachFileSpeech, FileDownUploadStatus>> seen = new List<Tuple<AttachFileSpeech, FileDownUploadStatus>>();
            // Each item reports Downloading and then one final status. Four final statuses (three
            // complete, one failed) mean every item has finished. Each status may take up to 30
            // seconds.
            while (seen.Count(s => s.Item2 != FileDownUploadStatus.Downloading) < 4)
            {
                Tuple<AttachFileSpeech, FileDownUploadStatus> status;
                Assert.True(statuses.TryTake(out status, TimeSpan.FromSeconds(30)), "no download status in time");
                seen.Add(status);
            }

            // each selected once, finished one after another in the order given
            Assert.Equal(selected, seen.Where(s => s.Item2 == FileDownUploadStatus.Downloading).Select(s => s.Item1));
            Assert.Equal(selected, seen.Where(s => s.Item2 != FileDownUploadStatus.Downloading).Select(s => s.Item1));
            Assert.Equal(FileDownUploadStatus.DownloadFail, gone.uploadFile.uploadStatus);
            Assert.All(selected.Take(3), a => Assert.Equal(FileDownUploadStatus.DownloadComplete, a.uploadFile.uploadStatus));

            // The list is newest first, so selected[0] (the newer same.png) keeps the plain name.
            // The older one, downloaded third, gets "same (1).png".
            Assert.Equal(new[] { "other.png", "same (1).png", "same.png" }, Directory.GetFiles(downloads).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(newer, File.ReadAllBytes(selected[0].uploadFile.attFilePath));
            Assert.Equal(other, File.ReadAllBytes(selected[1].uploadFile.attFilePath));
            Assert.Equal(older, File.ReadAllBytes(selected[2].uploadFile.attFilePath));
            Assert.Equal(Path.Combine(downloads, "same (1).png"), selected[2].uploadFile.photoOriginalFullPath);

            // downloaded files are not fetched again
            queue.EnQueue(selected.Take(3).ToList());
            // Checked right after EnQueue: completed items raise no status and write no file.
            Assert.Empty(statuses);
            Assert.Equal(3, Directory.GetFiles(downloads).Length);
        }
    }
}
