/*
 * Plain data passed to the image viewer for each image: attachment id, name, size as text and
 * small photo path.
 */
namespace GroupOffice.ImageViewer.Entity
{
    /// <summary>
    /// 이미지 뷰어에 넘기는 이미지
    /// </summary>
    public class ImageViewerItem
    {
        public string attId { get; set; }
        public string attName { get; set; }
        public string attSize { get; set; }
        public string photoSmallFullPath { get; set; }
    }
}
