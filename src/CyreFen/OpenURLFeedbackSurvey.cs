/*
 * Opens the base url with the application version appended directly, with no separator.
 */
using UnityEngine;

namespace CyreFen
{
	public class OpenURLFeedbackSurvey : OpenURL
	{
		/// <summary>
		/// Hides the base Open rather than overriding it, so a call through an OpenURL reference
		/// opens the bare url.
		/// </summary>
		public new void Open()
		{
			string clientVersion = Application.version;
			Application.OpenURL(url + clientVersion);
		}
	}
}
