/*
 * Floats a name label over a game object on screen. SetDisplayObject stores the target and shows
 * the widget only if a name can be found. Update then moves the label each frame by PositionOffset
 * and refreshes the text. A character's full name wins over the catalog's localized name.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.CharacterDescription;
using Assets.Scripts.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	public class NameDisplayWidget : MonoBehaviour
	{
		public Text NameOverlayText;
		public Vector3 PositionOffset = new Vector3(0f, 1f, 0f);

		private GameObject mCurrentlyDisplayedObject;

		public void SetDisplayObject(GameObject obj) 
		{
			mCurrentlyDisplayedObject = obj;
			// Null or nameless objects hide the widget, which also stops Update from running.
			this.gameObject.SetActive(GetName(obj) != null);
		}
		
		private string GetName(GameObject obj) 
		{
			if(obj != null) 
			{
				CharacterDescriptionComponent characterDesc = obj.GetComponent<CharacterDescriptionComponent>();
				if(characterDesc != null) 
				{
					return characterDesc.FullName;
				}
				
				CatalogData catalog = Services.Catalog.GetCatalog(obj);
				if(catalog != null) 
				{
					return catalog.LocalizedName;
				}
			}
			return null;
		}
		
		private void Update() 
		{
      	  // Unity's null check is also true once the target has been destroyed.
      	  if (mCurrentlyDisplayedObject == null)    
          {
		    return;
  		  }

		  
          transform.position = mCurrentlyDisplayedObject.GetGameObjectUIScreenPosition(PositionOffset);
		  // Re-read each frame, so name changes show without another SetDisplayObject call.
		  NameOverlayText.text = GetName(mCurrentlyDisplayedObject);
		}
	}
}
