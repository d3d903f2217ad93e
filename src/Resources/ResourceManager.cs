/*
 * Keeps the process-wide set of resource groups plus a flat index from resource key to resource,
 * and loads assets by name through them. Group add, remove and clear keep the index in step, and
 * each structural change sets bit 1 of DirtyFlags, which Dispose and a successful file load or
 * save clear. Asset lookups find a resource by key, fall back to a fixed default name per asset
 * type, and call Load on the result. Groups can be loaded at once, by tag, or one resource per
 * scheduler tick through ProcessLoadQueue, whose ResourceSpec keeps the position between calls.
 */
using System.Collections.Generic;
using Components;
using Core2;
using Assets;
using Serialization2;
using UnityEngine;
using System;


namespace Resources
{

public class ResourceManager : Containers.NamedItemCollection<string, ResourceGroup>
{
	public const string ManifestKey = "resourcemanifest";

	/// <summary>
	/// Key-to-resource index across all groups; FindResource consults only this, never the groups.
	/// </summary>
	protected Dictionary<string, Resource> ResourcesByName;

	/// <summary>
	/// Only bit 1 is used here, set on each change and cleared by Dispose, DeleteResourceFile and
	/// MoveResourceFile.
	/// </summary>
	protected uint DirtyFlags;

	/// <summary>
	/// Built by the static constructor; ProcessLoadQueue looks groups up through this instance, not
	/// through the manager that scheduled the task.
	/// </summary>
	public static readonly ResourceManager Instance;

	public ResourceManager() : base(ManifestKey)
	{
		this.ResourcesByName = new Dictionary<string, Resource>();
	}

	static ResourceManager()
	{
		ResourceManager.Instance = new ResourceManager();
	}

	public bool IsDirty()
	{
		return (this.DirtyFlags & 1u) != 0u;
	}

	public override void Dispose()
	{
		base.Dispose();
		this.ResourcesByName.Clear();
		this.ClearDirty(1u);
	}

	public override Data2.ICopyable Clone()
	{
		return new ResourceManager().Copy(this);
	}

	/// <summary>
	/// The base add runs first, so a rejected item changes neither the index nor the dirty bit. A
	/// key already in the index keeps its earlier resource and the newcomer is not indexed.
	/// </summary>
	public override bool Add(Data2.ICopyable item)
	{
		if (!base.Add(item)) {
			return false;
		}
		ResourceGroup group = item as ResourceGroup;
		if (group != null) {
			foreach (Resource current in group) {
				if (!this.ResourcesByName.ContainsKey(current.GetKey())) {
					this.ResourcesByName.Add(current.GetKey(), current);
				}
			}
		}
		this.MarkDirty(1u);
		return true;
	}

	/// <summary>
	/// Drops each member's key from the index by key alone, whichever resource that key currently
	/// points at.
	/// </summary>
	public override bool Remove(Data2.ICopyable item)
	{
		if (!base.Remove(item)) {
			return false;
		}
		ResourceGroup group = item as ResourceGroup;
		if (group != null) {
			foreach (Resource current in group) {
				this.ResourcesByName.Remove(current.GetKey());
			}
		}
		this.MarkDirty(1u);
		return true;
	}

	public override void Clear()
	{
		base.Clear();
		this.ResourcesByName.Clear();
		this.MarkDirty(1u);
	}

	public void MarkDirty(uint flags)
	{
		this.DirtyFlags |= flags;
	}

	public void ClearDirty(uint flags)
	{
		this.DirtyFlags &= ~flags;
	}

	/// <summary>
	/// Dictionary.Add throws on a key already indexed, unlike Add above, which skips duplicates.
	/// </summary>
	public void RegisterResource(Resource resource)
	{
		this.ResourcesByName.Add(resource.GetKey(), resource);
		this.MarkDirty(1u);
	}

	public void UnregisterResource(Resource resource)
	{
		this.ResourcesByName.Remove(resource.GetKey());
		this.MarkDirty(1u);
	}

	public bool ContainsResource(string name)
	{
		return this.ResourcesByName.ContainsKey(name);
	}

	/// <summary>
	/// Null when the key is unknown.
	/// </summary>
	public Resource FindResource(string name)
	{
		Resource resource;
		this.ResourcesByName.TryGetValue(name, out resource);
		return resource;
	}

	/// <summary>
	/// Also null when the key exists but the resource is not a TResource.
	/// </summary>
	public TResource FindResource<TResource>(string name) where TResource : Resource
	{
		return (this.FindResource(name) as TResource);
	}

	/// <summary>
	/// Compares exact types only, so a subclass of a listed type gets null; each listed type goes
	/// to its own loader.
	/// </summary>
	public TAsset LoadAsset<TAsset>(string name) where TAsset : class
	{
		System.Type type1 = typeof(TAsset);
		if (type1 == typeof(Texture2))
		{
			return (this.LoadImage(name) as TAsset);
		}
		if (type1 == typeof(FontAsset))
		{
			return (this.LoadSprite(name) as TAsset);
		}
		if (type1 == typeof(CursorAsset))
		{
			return (this.LoadMesh(name) as TAsset);
		}
		if (type1 == typeof(TextureAtlas))
		{
			return (this.LoadMaterial(name) as TAsset);
		}
		if (type1 == typeof(MovieClip))
		{
			return (this.LoadMovie(name) as TAsset);
		}
		if (type1 == typeof(Sound))
		{
			return (this.LoadSound(name) as TAsset);
		}
		return null;
	}

	/// <summary>
	/// Order: an ImageResource by that name, then a tile of that name in any atlas, then the
	/// resource named DEFAULT_IMAGE. A found resource that fails to load gives null without trying
	/// the fallbacks.
	/// </summary>
	public Texture2 LoadImage(string name)
	{
		ImageResource imageResource = this.FindResource<ImageResource>(name);
		if (imageResource == null) {
			Texture2 texture = this.FindImageInGroups(name);
			if (texture != null) {
				return texture;
			}
			imageResource = this.FindResource<ImageResource>("DEFAULT_IMAGE");
			if (imageResource == null) {
				return null;
			}
		}
		if (!imageResource.Load()) {
			return null;
		}
		return imageResource.GetLoadedImage();
	}

	/// <summary>
	/// Same pattern as the loaders below: the named resource, else the fixed default name, then
	/// Load; only LoadImage has the atlas step.
	/// </summary>
	public FontAsset LoadSprite(string name)
	{
		FontResource fontResource = this.FindResource<FontResource>(name);
		if (fontResource == null) {
			fontResource = this.FindResource<FontResource>("DEFAULT_ANIMATION");
			if (fontResource == null) {
				return null;
			}
		}
		if (!fontResource.Load()) {
			return null;
		}
		return fontResource.GetFontAsset();
	}

	public CursorAsset LoadMesh(string name)
	{
		CursorResource cursorResource = this.FindResource<CursorResource>(name);
		if (cursorResource == null) {
			cursorResource = this.FindResource<CursorResource>("DEFAULT_ATLAS");
			if (cursorResource == null) {
				return null;
			}
		}
		if (!cursorResource.Load()) {
			return null;
		}
		return cursorResource.GetCursorAsset();
	}

	public TextureAtlas LoadMaterial(string name)
	{
		AtlasResource atlasResource = this.FindResource<AtlasResource>(name);
		if (atlasResource == null) {
			atlasResource = this.FindResource<AtlasResource>("DEFAULT_SPRITE");
			if (atlasResource == null) {
				return null;
			}
		}
		if (!atlasResource.Load()) {
			return null;
		}
		return atlasResource.Atlas();
	}

	/// <summary>
	/// Walks the name index, not the groups, and looks only at atlas-kind resources. An unloaded
	/// atlas is loaded only when it carries name as a tag, so a lookup can load atlases as a side
	/// effect; loaded atlases are always searched. The first atlas with a matching tile wins, in
	/// dictionary enumeration order.
	/// </summary>
	public Texture2 FindImageInGroups(string name)
	{
		foreach (KeyValuePair<string, Resource> current in this.ResourcesByName) {
			if (current.Value.GetResourceType() == ResourceKind.Atlas) {
				AtlasResource atlasResource = this.ResourcesByName[current.Key] as AtlasResource;
				if (atlasResource != null) {
					if (!atlasResource.IsLoaded()) {
						if (!atlasResource.HasAtlasTag(name)) {
							continue;
						}
						// The load result is not checked here; a failed load shows up below as a
						// null atlas and is logged.
						atlasResource.Load();
					}
					if (atlasResource.Atlas() == null) {
						App.Logging2.LogSinkRegistry.WriteFormatToDefault("ResourceManifest::findSprite() Sprite Null {0}|{1}|{2}", new object[]
						{
							name,
							atlasResource.GetKey(),
							atlasResource.GetGroup()
						});
					} else {
						Texture2 texture = atlasResource.Atlas().GetTile(name);
						if (texture != null) {
							return texture;
						}
					}
				}
			}
		}
		return null;
	}

	public Sound LoadSound(string name)
	{
		SoundResource soundResource = this.FindResource<SoundResource>(name);
		if (soundResource == null) {
			soundResource = this.FindResource<SoundResource>("DEFAULT_SOUND");
			if (soundResource == null) {
				return null;
			}
		}
		if (!soundResource.Load()) {
			return null;
		}
		return soundResource.GetLoadedSound();
	}

	public MovieClip LoadMovie(string name)
	{
		Movie movie = this.FindResource<Movie>(name);
		if (movie == null) {
			movie = this.FindResource<Movie>("DEFAULT_BOX_COLLIDER");
			if (movie == null) {
				return null;
			}
		}
		if (!movie.Load()) {
			return null;
		}
		return movie.GetMovieData();
	}

	/// <summary>
	/// Returns default(TResource) for a name already in the index. The group is created when
	/// missing; location goes to SetGroup while groupName picks the container. This method itself
	/// does not add the resource to the name index.
	/// </summary>
	public TResource CreateResource<TResource>(string name, string groupName, string location) where TResource : Resource, new()
	{
		if (this.ResourcesByName.ContainsKey(name)) {
			return default(TResource);
		}
		this.CreateGroup(groupName);
		ResourceGroup group = this.Find(groupName);
		if (group == null) {
			return default(TResource);
		}
		TResource tResource1 = new TResource();
		tResource1.SetKey(name);
		tResource1.SetGroup(location);
		TResource tResource = tResource1;
		if (!group.Add(tResource)) {
			return default(TResource);
		}
		this.MarkDirty(1u);
		return tResource;
	}

	public Resource CreateResource(ResourceKind kind, string name, string groupName, string location)
	{
		if (this.ResourcesByName.ContainsKey(name)) {
			return null;
		}
		this.CreateGroup(groupName);
		ResourceGroup group = this.Find(groupName);
		if (group == null) {
			return null;
		}
		// The group allocates the instance from the kind's type name; an allocation that isn't a
		// Resource gives null.
		Resource resource = (group.Allocate(Resource.GetResourceTypeName(kind)) as Resource);
		if (resource == null) {
			return null;
		}
		resource.SetKey(name);
		resource.SetGroup(location);
		if (!group.Add(resource)) {
			return null;
		}
		this.MarkDirty(1u);
		return resource;
	}

	/// <summary>
	/// Removal goes through the resource's parent collection; this method neither unloads the
	/// resource nor edits the index itself.
	/// </summary>
	public bool RemoveResource(string name)
	{
		Resource resource;
		if (!this.ResourcesByName.TryGetValue(name, out resource)) {
			return false;
		}
		if (resource.GetParentCollection() == null) {
			return false;
		}
		if (!resource.GetParentCollection().Remove(resource)) {
			return false;
		}
		this.MarkDirty(1u);
		return true;
	}

	/// <summary>
	/// The new name must be unused in the name index and, when there is a parent collection, valid
	/// for it; the name index moves to the new key.
	/// </summary>
	public bool RenameResource(string oldName, string newName)
	{
		Resource resource = this.FindResource(oldName);
		if (resource == null) {
			return false;
		}
		if (newName != oldName && this.ResourcesByName.ContainsKey(newName)) {
			return false;
		}
		if (resource.GetParentCollection() != null && !resource.GetParentCollection().IsValidKey(newName)) {
			return false;
		}
		// The key changes before the index moves; when newName equals oldName, the remove and
		// re-add leave the index as it was.
		resource.SetKey(newName);
		this.ResourcesByName.Remove(oldName);
		this.ResourcesByName[newName] = resource;
		this.MarkDirty(1u);
		return true;
	}

	/// <summary>
	/// True means only that the name was found; the result of Load is dropped, and UnloadResource
	/// does the same with Unload.
	/// </summary>
	public bool LoadResource(string name)
	{
		Resource resource;
		if (!this.ResourcesByName.TryGetValue(name, out resource)) {
			return false;
		}
		resource.Load();
		return true;
	}

	public bool UnloadResource(string name)
	{
		Resource resource;
		if (!this.ResourcesByName.TryGetValue(name, out resource)) {
			return false;
		}
		resource.Unload();
		return true;
	}

	/// <summary>
	/// False for an existing group; otherwise the result of Add, which indexes members (none for a
	/// new group) and sets the dirty bit again.
	/// </summary>
	public bool CreateGroup(string groupName)
	{
		if (this.ContainsKey(groupName)) {
			return false;
		}
		ResourceGroup group1 = new ResourceGroup();
		group1.ItemKey(groupName);
		ResourceGroup group = group1;
		this.MarkDirty(1u);
		return this.Add(group);
	}

	/// <summary>
	/// Unloads members before dropping their keys, so nothing is left loaded but unreachable by
	/// name; Remove then runs the override above, whose key removals are no-ops by then.
	/// </summary>
	public bool RemoveGroup(string groupName)
	{
		ResourceGroup group = this.Find(groupName);
		if (group == null) {
			return false;
		}
		this.UnloadGroup(groupName);
		foreach (Resource current in group) {
			this.ResourcesByName.Remove(current.GetKey());
		}
		this.MarkDirty(1u);
		return this.Remove(group);
	}

	/// <summary>
	/// Renaming to the current name fails, because ContainsKey finds the group itself.
	/// </summary>
	public bool RenameGroup(string oldName, string newName)
	{
		ResourceGroup group = this.Find(oldName);
		if (group == null) {
			return false;
		}
		if (this.ContainsKey(newName)) {
			return false;
		}
		group.ItemKey(newName);
		this.MarkDirty(1u);
		return true;
	}

	public bool LoadGroup(string groupName)
	{
		ResourceGroup group = this.Find(groupName);
		if (group == null) {
			return false;
		}
		group.LoadAll();
		return true;
	}

	/// <summary>
	/// Forces a full garbage collection after unloading; UnloadGroups collects once after all its
	/// groups.
	/// </summary>
	public bool UnloadGroup(string groupName)
	{
		ResourceGroup group = this.Find(groupName);
		if (group == null) {
			return false;
		}
		group.UnloadAll();
		GC.Collect();
		return true;
	}

	/// <summary>
	/// Unknown group names are skipped, and the result is true either way.
	/// </summary>
	public bool LoadGroups(params string[] theGroupNames)
	{
		foreach (string groupName in theGroupNames)
		{
			ResourceGroup group = this.Find(groupName);
			if (group != null) {
				group.LoadAll();
			}
		}
		return true;
	}

	public bool UnloadGroups(params string[] theGroupNames)
	{
		foreach (string groupName in theGroupNames)
		{
			ResourceGroup group = this.Find(groupName);
			if (group != null) {
				group.UnloadAll();
			}
		}
		GC.Collect();
		return true;
	}

	/// <summary>
	/// A null array returns false, but an empty one still reaches each group; groups that don't
	/// match get per-resource loading with the same tags.
	/// </summary>
	public bool LoadByTags(params string[] theTags)
	{
		if (theTags == null) {
			return false;
		}
		for (int i = 0; i < this.Items.Count; i++)
		{
			ResourceGroup group = this.Items[i];
			if (group.MatchesTag(theTags)) {
				group.LoadAll();
			} else {
				foreach (Resource current in group) {
					current.LoadByTags(theTags);
				}
			}
		}
		return true;
	}

	public bool UnloadByTags(params string[] theTags)
	{
		// Unlike LoadByTags, an empty tag array is also rejected here.
		if (theTags == null || theTags.Length == 0) {
			return false;
		}
		for (int i = 0; i < this.Items.Count; i++)
		{
			ResourceGroup group = this.Items[i];
			if (group.MatchesTag(theTags)) {
				group.UnloadAll();
			} else {
				foreach (Resource current in group) {
					current.UnloadByTags(theTags);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Reaches only resources in the name index, so a group member whose key was skipped as a
	/// duplicate in Add is not unloaded here.
	/// </summary>
	public void UnloadAll()
	{
		foreach (KeyValuePair<string, Resource> current in this.ResourcesByName) {
			current.Value.Unload();
		}
		GC.Collect();
	}

	/// <summary>
	/// Iterates the groups rather than the index, so duplicate-keyed members are visited too.
	/// </summary>
	public void ForEachResource(Action<Resource> theAction)
	{
		foreach (ResourceGroup current in this.Items) {
			foreach (Resource current2 in current) {
				theAction(current2);
			}
		}
	}

	/// <summary>
	/// A group whose key equals tag gets the action through its own ForEachResource, and its
	/// members are still tested by tag in the loop below as well.
	/// </summary>
	public void ForEachResource<TResource>(string tag, Action<TResource> theAction) where TResource : Resource
	{
		foreach (ResourceGroup current in this.Items)
		{
			if (current.ItemKey().Equals(tag))
			{
				current.ForEachResource(theAction);
			}
			foreach (Resource current2 in current)
			{
				TResource tResource = current2 as TResource;
				if (tResource != null && current2.IsTagIntersection(new string[]
				{
					tag
				}))
				{
					theAction(tResource);
				}
			}
		}
	}

	/// <summary>
	/// The action runs once per matching tag: with tags {"a","b"} and a resource tagged with both,
	/// it is called twice.
	/// </summary>
	public void ForEachResource<TResource>(string[] tags, Action<TResource> theAction) where TResource : Resource
	{
		foreach (ResourceGroup current in this.Items) {
			foreach (string text in tags) {
				if (current.ItemKey().Equals(text)) {
					current.ForEachResource(theAction);
				}
			}
			foreach (Resource current2 in current) {
				TResource tResource = current2 as TResource;
				if (tResource != null) {
					string[] array2 = tags;
					for (int j = 0; j < array2.Length; j++) {
						string text2 = array2[j];
						if (current2.IsTagIntersection(new string[]
						{
							text2
						})) {
							theAction(tResource);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// An empty list gives null and schedules nothing; otherwise the task runs ProcessLoadQueue
	/// with a ResourceSpec holding the names and is started before being returned.
	/// </summary>
	public ScheduledTask PrepareGroups(params string[] theGroupNames)
	{
		if (theGroupNames.Length == 0) {
			return null;
		}
		ScheduledTask task = TaskScheduler.Instance.Schedule(new UpdateHandler(ResourceManager.ProcessLoadQueue), new ResourceSpec(theGroupNames));
		if (task != null) {
			task.Start();
		}
		return task;
	}

	public ScheduledTask PrepareGroups(string[] groupNames, string[] tags)
	{
		if (groupNames.Length == 0) {
			return null;
		}
		ScheduledTask task = TaskScheduler.Instance.Schedule(new UpdateHandler(ResourceManager.ProcessLoadQueue), new ResourceSpec(groupNames, tags));
		if (task != null) {
			task.Start();
		}
		return task;
	}

	public ScheduledTask PrepareTags(params string[] theTags)
	{
		// The group list is taken now, so groups added afterwards are not part of this run.
		ScheduledTask task = TaskScheduler.Instance.Schedule(new UpdateHandler(ResourceManager.ProcessLoadQueue), new ResourceSpec(this.GetGroupNames(), theTags));
		if (task != null) {
			task.Start();
		}
		return task;
	}

	public string[] GetGroupNames()
	{
		int count = this.Items.Count;
		string[] array = new string[count];
		for (int i = 0; i < count; i++) {
			array[i] = this.Items[i].ItemKey();
		}
		return array;
	}

	/// <summary>
	/// Widens the name with more folder levels until it is unused. Once depth passes the folder
	/// count a numeric suffix is appended instead.
	/// </summary>
	public string GenerateUniqueName(string path)
	{
		// Example with folders a/b and base name x: depth 1 gives B-X; if taken, depth 2 gives
		// A-B-X; depth 3 clamps to the same A-B-X, so A-B-X-2, then A-B-X-3 and so on are tried.
		string theName = string.Empty;
		string baseName = null;
		int n = 1;
		int suffix = 2;
		do
		{
			string built = this.BuildNameFromPath(path, n++);
			if (built == baseName) {
				theName = built + "-" + (suffix++);
			} else {
				baseName = built;
				theName = built;
			}
		}
		while (this.FindResource(theName) != null);
		return theName;
	}

	/// <summary>
	/// Joins the last depth folders and the base name with dashes, all upper-cased. Depth is
	/// clamped to the folder count, and a depth of 0 or less adds no folders. An empty directory
	/// part splits into one empty segment, which leaves just the base name.
	/// </summary>
	public string BuildNameFromPath(string path, int depth)
	{
		string text = App.FileSystem.PathUtil.GetDirectory(path);
		string text2 = string.Empty;
		char[] separator = new char[]
		{
			'\\',
			'/'
		};
		string[] array = text.Split(separator);
		if (depth > array.Length) {
			depth = array.Length;
		}
		for (int i = array.Length - depth; i < array.Length; i++)
		{
			if (text2 != string.Empty) {
				text2 += "-";
			}
			text2 += array[i].ToUpper();
		}
		if (text2 != string.Empty) {
			text2 += "-";
		}
		text2 += App.FileSystem.PathUtil.GetBaseName(path).ToUpper();
		return text2;
	}

	/// <summary>
	/// Loads the manifest from path into this manager through FormatRegistry, clearing the dirty
	/// bit only on success.
	/// </summary>
	public bool DeleteResourceFile(string path)
	{
		if (!FormatRegistry.Load(path, this)) {
			return false;
		}
		this.ClearDirty(1u);
		return true;
	}

	/// <summary>
	/// Saves this manager to path through FormatRegistry; the dirty bit clears only on success.
	/// </summary>
	public bool MoveResourceFile(string path)
	{
		if (!FormatRegistry.Save(path, this)) {
			return false;
		}
		this.ClearDirty(1u);
		return true;
	}

	/// <summary>
	/// Logs every group with its count, but the keys only of resources that are loaded.
	/// </summary>
	public void LogResources()
	{
		App.Logging2.LogSinkRegistry.WriteToDefault("ResourceManifest::reportStatistics()");
		foreach (ResourceGroup current in this.Items) {
			App.Logging2.LogSinkRegistry.WriteFormatToDefault("ResourceGroup::reportStatistics() Group: {0} count:{1}", new object[]
			{
				current.ItemKey(),
				current.Count
			});
			foreach (Resource current2 in current) {
				if (current2.IsLoaded()) {
					App.Logging2.LogSinkRegistry.WriteFormatToDefault("ResourceGroup::reportStatistics() Resource: {0}", new object[]
					{
						current2.GetKey()
					});
				}
			}
		}
	}

	/// <summary>
	/// Called once per scheduler tick; loads at most one resource per call and keeps its place in
	/// the task's ResourceSpec: LoadedCount is the next index into Names and TotalCount the next
	/// item index in the current Group. Returns false at once when the tag isn't a ResourceSpec or
	/// has no names.
	/// </summary>
	protected static bool ProcessLoadQueue(ScheduledTask task, float elapsed)
	{
		ResourceSpec spec = task.GetTag() as ResourceSpec;
		if (spec == null || spec.Names() == null) {
			return false;
		}
		// After all groups are done, TotalCount serves as a tick counter: from the 0 left by the
		// last reset, the next two calls return true and the third returns false.
		if (spec.IsEnabled()) {
			int count = spec.TotalCount();
			spec.TotalCount(count + 1);
			return count < 2;
		}
		while (true) {
			// Advances through the names until one resolves to a group; unknown names are skipped.
			while (spec.Group() == null && spec.LoadedCount() < spec.Names().Length)
			{
				int groupIndex = spec.LoadedCount();
				spec.LoadedCount(groupIndex + 1);
				spec.Group(ResourceManager.Instance.Find(spec.Names()[groupIndex]));
			}
			if (spec.Group() == null) {
				spec.IsEnabled(true);
				return true;
			}
			while (spec.TotalCount() < spec.Group().Count) {
				ResourceGroup group = spec.Group();
				int index = spec.TotalCount();
				spec.TotalCount(index + 1);
				Resource resource = group.GetItem(index);
				// Null and already loaded items are passed over within the same call, so one call
				// can scan many items before it loads one.
				if (resource != null && !resource.IsLoaded()) {
					bool flag = false;
					// With aliases, a resource qualifies when it has any alias as a tag or its
					// group's key equals one; with no aliases every unloaded resource qualifies.
					if (spec.Aliases() != null) {
						int length = spec.Aliases().Length;
						for (int i = 0; i < length; i++) {
							if (resource.HasTag(spec.Aliases()[i]) || spec.Group().ItemKey() == spec.Aliases()[i]) {
								flag = true;
								break;
							}
						}
					} else {
						flag = true;
					}
					if (flag) {
						resource.Load();
						// Returns right after one load with TotalCount already past this item, so
						// the next call resumes at the following one.
						return true;
					}
				}
			}
			// Group finished: clear it and reset the item index so the outer loop moves on to the
			// next name.
			spec.Group(null);
			spec.TotalCount(0);
		}
	}
}
}
