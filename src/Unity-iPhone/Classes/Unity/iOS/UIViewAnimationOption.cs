/*
 * Animation flags that can be combined; the two flip transitions sit at bits 20 and 21.
 */
using System;

[Flags]
public enum UIViewAnimationOption
{
	None = 0,
	TransitionNone = 1,
	Repeat = 8,
	Autoreverse = 16,
	TransitionFlipFromLeft = 1 << 20,
	TransitionFlipFromRight = 2 << 20
}
