/// <summary>
/// Three authentication modes: Auth and two AuthOnce variants, one using Wss.
/// </summary>
public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}
