/*
 * Lets code trigger a HyperlinkButton's own click navigation, optionally updating its target
 * address and window name first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace Zenvovan.Toolkit.Controls
{
	public class BrowserWindow : HyperlinkButton
	{
		public BrowserWindow()
		{
		}

		public void Navigate(Uri url = null, string target = null)
		{
			// Null or empty arguments keep whatever NavigateUri and TargetName already hold.
			if (url != null)
				base.NavigateUri = url;
			if(!String.IsNullOrEmpty(target))
				base.TargetName = target;
			base.OnClick();
		}
	}
}
