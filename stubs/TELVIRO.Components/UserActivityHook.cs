// Stand-in for UserActivityHook, the global mouse/keyboard hook class part 011's MouseEmulator holds
// (MouseKeyHook, its successor, is not served): a plain type; the code calls none of its members.
public class UserActivityHook
{
}
