/*
 * Subclass of UIInput that adds no members, so it behaves as its base.
 */
using UnityEngine;

public class UIInputSaved : UIInput
{}
