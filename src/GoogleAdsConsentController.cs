/// <summary>
/// Plain class, not a Unity component, that declares no fields or methods.
/// </summary>
public class GoogleAdsConsentController
{ }
