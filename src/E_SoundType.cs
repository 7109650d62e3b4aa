/// <summary>
/// The effect sounds AudioHandler.PlaySound knows.
/// </summary>
public enum E_SoundType {
	unredMessage,
	firstMessage,
	glitch,
	reboot
}
