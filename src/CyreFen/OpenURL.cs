/*
 * Open passes the serialized url to Application.OpenURL, with no checks.
 */
using UnityEngine;

namespace CyreFen
{
	public class OpenURL : MonoBehaviour
	{
		[SerializeField] protected string url;

		public void Open()
		{
			Application.OpenURL(url);
		}
	}
}
