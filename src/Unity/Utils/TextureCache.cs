using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Unity.Utils
{
	public class TextureCache
	{
		private static TextureCache _instance = null;

		public delegate void OnImageLoaded(UnityEngine.Texture2D texture);

		private ResourceManager _resource = null;

		private IDictionary<string, Texture2D> _imageCache = null;
		private static Texture2D redQuestionMark = null;

		private TextureCache()
		{
			_imageCache = new Dictionary<string, Texture2D>();

			if(redQuestionMark == null)
			{
				// Reference texture built from no image bytes; shared by all instances and
				// compared against in IsRedQuestionMark.
				redQuestionMark = CreateTexture( null );
			}
		}

		public static TextureCache Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new TextureCache();
				}
				return _instance;
			}
		}

		/**
		 * Sets the resource manager to load images from resource files.
		 */
		public void SetResourceManager( ResourceManager resource )
		{
			_resource = resource;
		}

		/**
		 * Loads an image resource from the resource manager.  The method either return a cached image or schedules the image
		 * for reloading.
		 */
		public void LoadImage( MonoBehaviour behaviour, string filename, OnImageLoaded onImageLoaded )
		{
			// Null or empty names get a null texture at once, and nothing is cached.
			if( String.IsNullOrEmpty( filename ) )
			{
				if( onImageLoaded != null )
				{
					onImageLoaded( null );
				}
				return;
			}
			// A cached image reaches the callback before LoadImage returns; an uncached one
			// arrives later, when LoadAsync completes.
			if( _imageCache.ContainsKey( filename ) )
			{
				if( onImageLoaded != null )
				{
					onImageLoaded( _imageCache[ filename ] );
				}
			}
			else
			{
				// The result is cached even when decoding fails, so that file is not fetched
				// again.
				_resource.LoadAsync( behaviour, filename, bytes =>
				{
					Texture2D texture = CacheTexture( filename, CreateTexture( bytes ) );
					if( onImageLoaded != null )
					{
						onImageLoaded( texture );
					}
				} );
			}
		}

		/**
		 * Creates a texture in the format ARGB32 from the given image bytes.
		 */
		private Texture2D CreateTexture( byte[] bytes )
		{
			// The 4x4 size is only a start; LoadImage resizes the texture to the decoded image.
			Texture2D texture = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
			texture.LoadImage( bytes );
			return texture;
		}

		/**
		 * Caches a texture internally.
		 */
		private Texture2D CacheTexture( string filename, Texture2D texture )
		{
			_imageCache[ filename ] = texture;
			return texture;
		}

		/**
		 * Checks if the texture is the red question mark texture, which Unity uses to display missing textures.
		 */
		public static bool IsRedQuestionMark( Texture2D tex )
		{
			// The size check rejects most textures before every pixel is compared.
			if( tex == null || tex.width != redQuestionMark.width || tex.height != 8 )
			{
				return false;
			}
			else
			{
				var pixels = tex.GetPixels32();
				var redMarkPixels = redQuestionMark.GetPixels32();
				for( int i = 0; i < pixels.Length; i++ )
				{
					if( pixels[ i ].r != redMarkPixels[ i ].r || pixels[ i ].g != redMarkPixels[ i ].g || pixels[ i ].b != redMarkPixels[ i ].b || pixels[ i ].a != redMarkPixels[ i ].a )
					{
						return false;
					}
				}
				return true;
			}
		}

		/**
		 * Checks if the texture is valid, that is if it's not a null reference and not the red question mark.
		 */
		public static bool IsValid( Texture2D tex )
		{
			return tex != null && !TextureCache.IsRedQuestionMark( tex );
		}
	}
}
