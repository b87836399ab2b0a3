// Stand-in for the Android Game Center (sign-in) plug-in: nothing signs in, so IGameCenter.IsLoggedInGameCenter stays false.
public class IGameCenterAndroid : IGameCenter
{
}
