/*
 * Lists event kinds (click, hover, press, activate, select, enable, disable, release), with True
 * and False variants for the toggling ones.
 */
namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
		OnEnable,
		OnDisable,
		OnRelease
	}
}
