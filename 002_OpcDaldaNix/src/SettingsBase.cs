/// <summary>
/// The base of the classes that provide the application's settings; each setting is read by a
/// method of its own.
/// </summary>
internal abstract class SettingsBase {
    public abstract string FirstSetting();
    public abstract string SecondSetting();
    public abstract string ThirdSetting();
    public abstract string FourthSetting();
    public abstract string FifthSetting();
    public abstract string SixthSetting();
    public abstract string SeventhSetting();
    public abstract string EighthSetting();
    public abstract string NinthSetting();
    public abstract string TenthSetting();
    public abstract string SecondSettingFallback();
    public abstract string ThirdSettingFallback();
}
