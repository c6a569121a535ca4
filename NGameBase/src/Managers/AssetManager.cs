/*
 * Maps each asset type to a content subfolder and loads assets in two ways. Compiled assets go
 * through the content manager, which logs failures and returns null. Unprocessed polygon and actor
 * files are deserialized from the type's folder with a type-specific extension and cached by name.
 * Cloneable types are cached as a clone and handed out as fresh clones, so callers never hold the
 * cached instance. Folder listings are read beside the executing assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using NGameBase.AssetUtilities;


namespace NGameBase.Managers
{
	public class AssetManager : Singleton<AssetManager>
	{
		Dictionary<Type, String> m_AssetTypeFolders;
		Dictionary<Type, String> m_UnprocessedAssetFileExtensions;

		/// <summary>
		/// Keyed by asset name only, so the same name under two asset types shares one entry.
		/// </summary>
		Dictionary<String, Object> m_CachedUnprocessedAssets;

		private AssetManager()
		{
			m_AssetTypeFolders = new Dictionary<Type, string>();
			m_AssetTypeFolders[typeof(ActorAsset)] = "Actors/";
			m_AssetTypeFolders[typeof(Animated2DTexture)] = "Animations/";
			m_AssetTypeFolders[typeof(Basic2DTexture)] = "Textures/";
			m_AssetTypeFolders[typeof(ModelAsset)] = "Models/";
			m_AssetTypeFolders[typeof(PolygonAsset)] = "Polygons/";
			m_AssetTypeFolders[typeof(SoundAsset)] = "Sound/";
			m_AssetTypeFolders[typeof(FontAsset)] = "Fonts/";
			m_AssetTypeFolders[typeof(GameAsset)] = "Game/";

			m_UnprocessedAssetFileExtensions = new Dictionary<Type, string>();
			m_UnprocessedAssetFileExtensions[typeof(PolygonAsset)] = ".polygon";
			m_UnprocessedAssetFileExtensions[typeof(ActorAsset)] = ".actor";

			m_CachedUnprocessedAssets = new Dictionary<string, object>();
		}

		public void Initialize(GameBase game, IServiceProvider provider) { }

		public T GetUnprocessedAsset<T, K>(string asset_name) where K : AssetType
		{
			if (m_CachedUnprocessedAssets.ContainsKey(asset_name))
			{
				var retval = (T)(m_CachedUnprocessedAssets[asset_name]);
				// Only cloneable types are ever stored, so other types miss the cache and are read
				// from file on every call.
				if (typeof(T).IsSubclassOf(typeof(BaseClonableObject)))
				{
					return (T)((typeof(ICloneable)).InvokeMember(
						"Clone", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null,
					  retval, new object[] { }));
				}
				return retval;
			}


			// For example, the polygon folder's full path plus "Raindrop1" plus ".polygon"; a type
			// with no extension entry throws KeyNotFoundException.
			string path = GetAssetFolder<K>(true);
			path += asset_name + m_UnprocessedAssetFileExtensions[typeof(K)];
			var asset = Singleton<SerializingManager>.Instance.LoadFromFile<T>(path);

			if (typeof(T).IsSubclassOf(typeof(BaseClonableObject)))
			{
				// A clone goes into the cache, so the object returned to this first caller is
				// separate from it.
				m_CachedUnprocessedAssets[asset_name] = ((typeof(ICloneable)).InvokeMember(
					"Clone", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null,
				  asset, new object[] { }));
			}
			return asset;
		}

		public K GetAsset<T, K>(string asset_name) where K : class
		{
			// T picks the folder and K is the loaded type; an unmapped T throws before the try
			// block.
			String asset_path = m_AssetTypeFolders[typeof(T)] + asset_name;
			try
			{
				return Singleton<DataManager>.Instance.ContentManager.Load<K>(asset_path);
			}
			catch (Exception)
			{
				Singleton<Logger>.Instance.Log("Could not load asset " + asset_name + " of type " + typeof(T).Name + "\n");
			}

			return null;
		}

		public List<String> GetAssets<T>() where T : class
		{
			string path = m_AssetTypeFolders[typeof(T)];

			return GetContentInPath(path,true);
		}

		public List<String> GetAssetFilenames<T>() where T : class
		{
			string path = m_AssetTypeFolders[typeof(T)];

			return GetContentInPath(path, false);
		}

		private List<String> GetContentInPath(String path,bool strip_extension)
		{
			var names = new List<String>();

			Assembly assembly = Assembly.GetExecutingAssembly();
			String folderPath = Path.GetDirectoryName(Path.GetFullPath(assembly.Location));

			// Resolved next to the assembly, unlike GetAssetFolder, which resolves against the
			// current directory.
			folderPath += "/" + path;

			var dirInfo = new DirectoryInfo(folderPath);
			var files = dirInfo.GetFiles("*.*");

			foreach (var file in files)
			{
				if (strip_extension)
				{
					// Cuts at the first dot, so "a.b.xnb" lists as "a".
					var nameParts = file.Name.Split('.');
					names.Add(nameParts[0]);
				}
				else
				{
					names.Add(file.Name);
				}
			}

			return names;
		}

		public String GetAssetFolder<K>(bool compiled) where K : AssetType
		{
			String folder_name = "";
			// The uncompiled path starts at "./" and steps one level up when the full path
			// contains the literal checked below.
			if (!compiled)
			{
				folder_name += "./";
				if (Path.GetFullPath(folder_name).Contains("Ragu"))
				{
					folder_name = "../" + folder_name;
				}
			}

			folder_name += m_AssetTypeFolders[typeof(K)];
			folder_name = Path.GetFullPath(folder_name);

			return folder_name;

		}
	}
}
