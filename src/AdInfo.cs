/// <summary>
/// Holds one ad slot's ID strings, an optional ad type and a view id.
/// </summary>
public class AdInfo {
    public IMobileSdkAdsUnityPlugin.AdType? AdType { get; set; }
    public string TestPID { get; set; }
    public string TestMID { get; set; }
    public string TestSID { get; set; }
    public int? AdViewId { get; set; }
}
