/// <summary>
/// Button effect kinds, stored in one byte; Sprite is the zero default.
/// </summary>
public enum ButtonEffectType : byte
{
	Sprite,
	Color,
	HighlightColor,
	OnOff,
	OffOn,
	SetBold
}
