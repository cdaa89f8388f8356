/*
 * One theme or emoticon entry; themes use index, emoticons use emoticonName.
 */
namespace GroupOffice.Chat.Model
{
	public class EmoticonItem
	{
		public string emoticonName { get; set; }
		public string filePath { get; set; }
		public string fileName { get; set; }
        public int index { get; set; }
    }
}
