/*
 * Title step with no behaviour beyond the TitleTransition base.
 */
using UnityEngine;

public class TitleTransitionOpening : TitleTransition
{
}
