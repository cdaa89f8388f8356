namespace GroupOffice.Common
{
    /// <summary>
    /// 빌드(배포) 별 설정. 기본 빌드: ID/비밀번호 로그인, 설정 항목 모두 표시 (SSO 빌드: SSO_LOGIN 상수)
    /// </summary>
    public class BuildConfig
    {
        private static BuildConfig instance = new BuildConfig();

#if SSO_LOGIN
        // SSO 빌드: 실행 인자 --sso-key 로 로그인
        private readonly bool mSSOLoginMode = true;
#else
        private readonly bool mSSOLoginMode = false;
#endif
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
