namespace GroupOffice.Common
{
    /// <summary>
    /// 빌드 기본 설정값 적용
    /// </summary>
    public static class BuildConfigExcutor
    {
        /// <summary>
        /// 빌드에서 숨긴 설정 항목은 끈다
        /// </summary>
        public static void InitDefaultConfig()
        {
            BuildConfig build = BuildConfig.GetConfig();
            ApplicationConfigData config = ApplicationConfigData.GetConfig();
            if (build.GetAutoLoginBlind() && config.GetAutoLoginFlag()) config.SetAutoLoginFlag(false);
            if (build.GetSavePasswordBlind() && config.GetSavePass()) config.SetSavePass(false);
            if (build.GetAutoExcuteBlind() && config.GetAutoExecuteFlag()) config.SetAutoExecuteFlag(false);
        }

        /// <summary>
        /// 회사 최초 로그인 시 회사별 설정 추가
        /// </summary>
        public static void InitCompanyDefaultConfig(string companyId)
        {
            ApplicationConfigData config = ApplicationConfigData.GetConfig();
            if (config.GetCompanyConfig(companyId) == null)
            {
                config.GetOrAddCompanyConfig(companyId);
                config.SetCompanyConfigs(config.GetCompanyConfigs());
            }
        }
    }
}
