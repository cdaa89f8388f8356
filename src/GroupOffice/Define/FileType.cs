/*
 * File categories; etc comes first and so is the enum's default value.
 */
namespace GroupOffice.Define
{
    public enum FileType
    {
        etc, doc, hwp, pdf, ppt, txt, xls, movie, music, photo
    }
}
