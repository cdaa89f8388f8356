namespace GroupOffice.Common
{
    /// <summary>
    /// 빌드(배포) 별 설정. 기본 빌드: ID/비밀번호 로그인, 설정 항목 모두 표시
    /// </summary>
    public class BuildConfig
    {
        private static BuildConfig instance = new BuildConfig();

        private readonly bool mSSOLoginMode = false;
        private readonly bool mAutoLoginBlind = false;
        private readonly bool mSavePasswordBlind = false;
        private readonly bool mAutoExcuteBlind = false;
        private readonly bool mAlwaysChatActiveOpen = true;

        public static BuildConfig GetConfig()
        {
            return instance;
        }

        public bool isSSOLoginMode() { return mSSOLoginMode; }
        public bool GetAutoLoginBlind() { return mAutoLoginBlind; }
        public bool GetSavePasswordBlind() { return mSavePasswordBlind; }
        public bool GetAutoExcuteBlind() { return mAutoExcuteBlind; }
        public bool IsAlwaysChatActiveOpen() { return mAlwaysChatActiveOpen; }
    }
}
