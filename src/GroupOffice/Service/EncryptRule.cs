/*
 * Derives a fixed ten-character code from a string by mapping each character through a position-
 * and repetition-dependent formula into KEY_XMPP_CHAT.
 */
namespace GroupOffice.Service
{
    class EncryptRule
    {
        public const string KEY_XMPP_CHAT = "REPLACE_WITH_CHAT_RULE_KEY";

        public const int CHAT_RULE_CRYPT_SIZE = 10;

        public static string encryptChatRule(string plainText)
        {
            if (plainText == null || plainText.Length == 0)
                return "";
            
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The input is cycled to fill ten slots. With a four-character input, slot 5 has step
            // 1 and pos 1, so it uses plainText[1] at position 2.
            for (int idx = 0; idx < CHAT_RULE_CRYPT_SIZE; idx++)
            {
                int step = idx / plainText.Length;
                int pos = idx - (step * plainText.Length);
                char ch = plainText[pos];
                sb.Append(baseChatRule(ch, pos + 1, step));
            }
            
            return sb.ToString();
        }
        
        private static char baseChatRule(char c, int pos, int step)
        {
            // Each pass over the input adds 3 to the character value. Because all terms are
            // positive, the modulo keeps idx between 0 and 25, so the key needs at least 26
            // characters.
            int val = c + 9 + 3 * step;
            int idx = (val * pos) % 26;
            return KEY_XMPP_CHAT[idx];
        }
    }
}
