/*
 * Fills its UIPopupList with the names of the loaded localization languages, selects the current
 * one, and changes Localization's language whenever the selection changes.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a UIPopupList will Allow you to list all of the Localization languages dynamically.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;    

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

	    if (Localization.instance != null && Localization.instance.languages != null && Localization.instance.languages.Length > 0)
		{
            mList.items.Clear();

            for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
            {
                TextAsset asset = Localization.instance.languages[i];
                // Null language assets are skipped, so the list can be shorter than languages.
                if (asset != null)
                    mList.items.Add(asset.name);
            }
			
			mList.value = Localization.instance.currentLanguage;
		}

		EventDelegate.Add(mList.onChange, OnChange);
	}

	/// <summary>
	/// UIPopupList.current is the list that raised the change.
	/// </summary>
	void OnChange () { if (Localization.instance != null) Localization.instance.currentLanguage = UIPopupList.current.value; }
}
