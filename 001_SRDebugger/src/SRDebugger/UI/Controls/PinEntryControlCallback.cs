/*
 * Delegate carrying the entered PIN digits and whether entry was cancelled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SRDebugger.UI.Other;

namespace SRDebugger.UI.Controls
{
	public delegate void PinEntryControlCallback(IList<int> result, bool didCancel);
}
