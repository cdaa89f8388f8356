using GroupOffice.Define;

namespace GroupOffice.AttchFile.Model
{
    /// <summary>
    /// 채팅 첨부 파일
    /// </summary>
    public class AttachFileFileEntity
    {
        public string attId { get; set; }
        public string attName { get; set; }
        public string attSize { get; set; }
        /// <summary>
        /// 받은 (올린) 파일의 로컬 경로, 없으면 아직 받지 않았다
        /// </summary>
        public string attFilePath { get; set; }
        /// <summary>
        /// 받은 원본 이미지의 로컬 경로 (= attFilePath)
        /// </summary>
        public string photoOriginalFullPath { get { return attFilePath; } }
        public string photoSmallFullPath { get; set; }
        public FileDownUploadStatus uploadStatus { get; set; }
    }
}
