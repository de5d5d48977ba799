/*
 * Base for GUI views that show a single Image whose sprite is looked up by name in a bundled
 * folder chosen by the subclass. The Image is resolved lazily, taken from the inspector field if
 * one is set and otherwise found as a child named by imageGOName.
 */
using Platform;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	public abstract class ImageWidget : GUIView
	{
		public Image imageObject;

		private Image _image;

		protected abstract string spritesFolder { get; }
		protected abstract string imageGOName { get; }

		private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

		public virtual string imageName
		{
			get { return image.sprite == null ? null : image.sprite.name; }
			set
			{
				// A name that resolves to no sprite leaves the current sprite in place.
				var sprite = getSprite(value);
				if (sprite != null)
				{
					image.sprite = sprite;
				}
			}
		}
		
		/// <summary>
		/// Availability is encoded in the tint: white means available and setting false gives
		/// half-transparent grey, so any other tint also reads as unavailable.
		/// </summary>
		public bool isAvailable
		{
			get { return image.color == Color.white; }
			set { image.color = value ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.5f); }
		}

		protected virtual Image image
		{
			get
			{
			    if (_image == null)
			    {
			        if (imageObject != null)
			        {
			            _image = imageObject;
			        }
			        else
			        {
			            _image = gameObject.findChildRecursive<Image>(imageGOName);
			        }
			    }
			    return _image;
			}
		}
		
		protected Sprite getSprite(string spriteName)
		{
			return GUIUtils.getBundledSprite(_resourceManager.instance, spritesFolder, spriteName);
		}

	}
}
