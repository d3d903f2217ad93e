namespace Audio2
{
	using System.IO;
	using UnityEngine;
	using App.FileSystem;
	using App.Logging2;
	using db;

	// 音频剪辑提供器, 用于提取音频数据
	public class AudioClipLoader : Assets.AssetResolver
	{
		protected static readonly string[] SearchExtensions = new string[] { StringTable.Get(47372), StringTable.Get(47382), StringTable.Get(47392) };

		public override Assets.Sound ResolveFromPath(string path, bool flag)
		{
			string nameWithoutExtension = PathUtil.GetPathWithoutExtension(path);
			AudioClip audioClip = Resources.Load(nameWithoutExtension, typeof(AudioClip)) as AudioClip;
			if (audioClip != null) {
				return new AudioClipHandle(audioClip);
			}
			// When the path has no extension, each SearchExtensions entry is tried in array order
			// and the first candidate file that exists is used. If none exists, the path is logged
			// and null is returned.
			if (PathUtil.GetExtension(path) == string.Empty) {
				int num = 0;
				for (; num < SearchExtensions.Length; num++) {
					nameWithoutExtension = path + StringTable.Get(47294) + SearchExtensions[num];
					if (FileOperations.FileExists(nameWithoutExtension)) {
						break;
					}
				}
				if (num >= SearchExtensions.Length) {
					LogSinkRegistry.WriteFormatToDefault(StringTable.Get(47300), new object[] { path });
					return null;
				}
			} else {
				nameWithoutExtension = path;
			}
			string rootURL = Core.ApplicationManager.Instance.GetPersistentPath();
			string text4 = PathUtil.CombineNormalized(rootURL, nameWithoutExtension);
			nameWithoutExtension = string.Format(StringTable.Get(47348), text4);
			WWW www = new WWW(nameWithoutExtension);
			// The request is polled until it is done, so this method blocks its caller until
			// loading finishes.
			while (!www.isDone) {
			}
			audioClip = www.GetAudioClip(false, false);
			www.Dispose();
			if (audioClip != null) {
				return new AudioClipHandle(audioClip);
			}
			return null;
		}
		public override Assets.Sound ResolveFromStream(Stream stream, bool flag)
		{
			return null;
		}
	}
}
