// Stand-in for UserActivityHook, the global mouse/keyboard hook class TELVIRO.Library's MouseEmulator holds
// (MouseKeyHook, its successor, is not served): a plain type; the code calls none of its members.
public class UserActivityHook
{
}
