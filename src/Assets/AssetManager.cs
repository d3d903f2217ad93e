using System;
using System.Collections.Generic;
using System.IO;

namespace Assets
{
    /// <summary>
    /// The object loader.
    /// </summary>
    public class AssetResolver
    {
        /// <summary>
        /// Loads the object.
        /// </summary>
        /// 
        /// <param name="theKey">The object key.</param>
        /// <param name="isUniqued">true to unique or pool.</param>
        /// 
        /// <returns>
        /// The loaded object or null.
        /// </returns>
        public virtual Sound ResolveFromPath(string theKey, bool isUniqued)
        {
            // The base resolver always returns null; a subclass has to override it to load
            // anything.
            return null;
        }

        /// <summary>
        /// Loads the object.
        /// </summary>
        /// 
        /// <param name="theStream">The stream.</param>
        /// <param name="isUniqued">true to unique.</param>
        /// 
        /// <returns>
        /// The loaded object or null.
        /// </returns>
        public virtual Sound ResolveFromStream(Stream theStream, bool isUniqued)
        {
            return null;
        }
    }

    /// <summary>
    /// The resource manager.
    /// </summary>
    public class AssetManager
    {
        /// <summary>
        /// The resource loaded.
        /// </summary>
        protected Dictionary<string, HintPanel> bundles;

        /// <summary>
        /// The throughout scale.
        /// </summary>
        protected float scale;

        /// <summary>
        /// The default loader.
        /// </summary>
        protected AssetResolver resolver;

        /// <summary>
        /// The singleton.
        /// </summary>
        public static readonly AssetManager Instance;

        /// <summary>
        /// The fuction for util use.
        /// </summary>
        static private Action<Resources.SoundResource> cleanupAction = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetManager"/> class.
        /// </summary>
        protected AssetManager()
        {
            bundles = new Dictionary<string, HintPanel>();
            scale = 1f;
        }

        /// <summary>
        /// Gets the throughout scale.
        /// </summary>
        /// 
        /// <returns>
        /// The throughout scale.
        /// </returns>
        public float GetScale()
        {
            return scale;
        }

        /// <summary>
        /// Sets the throughout scale.
        /// </summary>
        /// 
        /// <param name="theScale">The new throughout scale.</param>
        public void SetScale(float theScale)
        {
            // Bundles are invalidated only on a real change, so setting the same scale costs
            // nothing.
            if (!scale.Equals(theScale))
            {
                scale = theScale;
                foreach (var i in bundles.Values)
                    i.MarkDirty(1);
            }
        }

        /// <summary>
        /// Gets the buildin loader.
        /// </summary>
        /// 
        /// <returns>
        /// The buildin loader.
        /// </returns>
        public AssetResolver GetResolver()
        {
            return resolver;
        }

        /// <summary>
        /// Releases this object and all loaded object.
        /// </summary>
        public void ReleaseAll()
        {
            // The resolver is dropped as well, so path and stream loads return null until a new
            // one is set.
            resolver = null;
            foreach (var i in bundles.Values)
                i.ReleaseAll();
            // Bundles are released without clearing their owner, unlike RemoveBundle.
            bundles.Clear();
        }

        /// <summary>
        /// Frames the resource group.
        /// </summary>
        /// 
        /// <param name="theUrgency">The urgency for loading, 
        /// 1.0 means all, 0.0 means no any.</param>
        public void Advance(float theUrgency)
        {
            // Every bundle advances before any flushes, so flushes see the whole frame's progress.
            foreach (var i in bundles.Values)
                i.UpdateAll(theUrgency);
            foreach (var i in bundles.Values)
                i.FlushChanges();
        }

        /// <summary>
        /// Sets the buildin loader.
        /// </summary>
        /// 
        /// <param name="theResolver">The new value.</param>
        public void SetResolver(AssetResolver theResolver)
        {
            resolver = theResolver;
        }

        /// <summary>
        /// Loads the object.
        /// </summary>
        /// 
        /// <param name="theKey">The object key.</param>
        /// <param name="isUniqued">true to unique.</param>
        /// 
        /// <returns>
        /// The loaded object or null.
        /// </returns>
        public Sound LoadFromPath(string theKey, bool isUniqued)
        {
            if (resolver == null)
                return null;
            return resolver.ResolveFromPath(theKey, isUniqued);
        }

        /// <summary>
        /// Loads the object.
        /// </summary>
        /// 
        /// <param name="theStream">The stream.</param>
        /// <param name="isUniqued">true to unique.</param>
        /// 
        /// <returns>
        /// The loaded object or null.
        /// </returns>
        public Sound LoadFromStream(Stream theStream, bool isUniqued)
        {
            if (resolver == null)
                return null;
            return resolver.ResolveFromStream(theStream, isUniqued);
        }

        /// <summary>
        /// Registers the object loader.
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// <param name="theLoader">The loader.</param>
        /// 
        /// <returns>
        /// true if it succeeds in register, false if not.
        /// </returns>
        public bool AddBundle(string theTypeName, HintPanel theLoader)
        {
            // A duplicate name is refused and the existing bundle stays; the new one never gets an
            // owner.
            if (bundles.ContainsKey(theTypeName))
                return false;
            bundles.Add(theTypeName, theLoader);
            theLoader.SetBus(this);
            return true;
        }

        /// <summary>
        /// Unregisters the object loader.
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public bool RemoveBundle(string theTypeName)
        {
            HintPanel i = null;
            if (bundles.TryGetValue(theTypeName, out i))
            {
                // The owner is cleared before removal so the bundle no longer points back to this
                // manager.
                i.SetBus(null);
                bundles.Remove(theTypeName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the resource loader.
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// 
        /// <returns>
        /// The resource loader.
        /// </returns>
        public HintPanel GetBundle(string theTypeName)
        {
            HintPanel i = null;
            bundles.TryGetValue(theTypeName, out i);
            return i;
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// <param name="theKey">The object key.</param>
        /// 
        /// <returns>
        /// The object.
        /// </returns>
        public AudioPlayer GetAsset(string theTypeName, string theKey)
        {
            HintPanel i = null;
            if (bundles.TryGetValue(theTypeName, out i))
                return i.Play(theKey);
            return null;
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// <param name="theKey">The object key.</param>
        /// <param name="isUniqued">true to unique the object.</param>
        /// 
        /// <returns>
        /// The object.
        /// </returns>
        public AudioPlayer GetAssetWithFlag(string theTypeName, string theKey, bool isUniqued)
        {
            HintPanel i = null;
            if (bundles.TryGetValue(theTypeName, out i))
                return i.PlayWithVolumeAndPan(theKey, isUniqued);
            return null;
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// <param name="theKey">The object key.</param>
        /// <param name="isUniqued">true to unique the object.</param>
        /// <param name="inv">The object's inversed rv.</param>
        /// <param name="iscale">The object's scaled iv.</param>
        /// 
        /// <returns>
        /// The object.
        /// </returns>
        public AudioPlayer GetAssetScaled(string theTypeName, string theKey, bool isUniqued, float inv, float iscale)
        {
            HintPanel k = null;
            if (bundles.TryGetValue(theTypeName, out k))
                return k.PlayWithVolumeAndPan(theKey, isUniqued, inv, iscale);
            return null;
        }

        /// <summary>
        /// Gets the object.
        /// 
        /// <remarks>
        /// There's no assurance of that an object can has been a effective pool.
        /// </remarks>
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// <param name="obj">The object.</param>
        /// 
        /// <returns>
        /// The obj.
        /// </returns>
        public AudioPlayer GetAssetFromSource(string theTypeName, Sound obj)
        {
            HintPanel i = null;
            if (bundles.TryGetValue(theTypeName, out i))
                return i.PlayWithVolumeAndPan(obj, false, 1, 0);
            return null;
        }

        /// <summary>
        /// Gets the object.
        /// 
        /// <remarks>
        /// If uniqued is the object allocated, the assurance can been guaranteed.
        /// </remarks>
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// <param name="obj">The object.</param>
        /// <param name="isUniqued">true to unique the object.</param>
        /// 
        /// <returns>
        /// The obj.
        /// </returns>
        public AudioPlayer GetAssetFromSourceWithFlag(string theTypeName, Sound obj, bool isUniqued)
        {
            HintPanel k = null;
            if (bundles.TryGetValue(theTypeName, out k))
                return k.PlayWithVolumeAndPan(obj, isUniqued, 1, 0);
            return null;
        }

        /// <summary>
        /// Gets the object.
        /// 
        /// <remarks>
        /// If uniqued is the object allocated, the assurance can been guaranteed.
        /// </remarks>
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// <param name="obj">The object.</param>
        /// <param name="isUniqued">true to unique the object.</param>
        /// <param name="inv">The object's inversed rv.</param>
        /// <param name="iscale">The object's scaled iv.</param>
        /// 
        /// <returns>
        /// The obj.
        /// </returns>
        public AudioPlayer GetAssetFromSourceScaled(string theTypeName, Sound obj, bool isUniqued, float inv, float iscale)
        {
            HintPanel j = null;
            if (bundles.TryGetValue(theTypeName, out j))
                return j.PlayWithVolumeAndPan(obj, isUniqued, inv, iscale);
            return null;
        }

        /// <summary>
        /// Update the object's lifttime.
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// <param name="xf">The xf.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public bool SetBundleSpeed(string theTypeName, float xf)
        {
            HintPanel i = null;
            if (bundles.TryGetValue(theTypeName, out i))
            {
                i.SetSpeed(xf);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the object's lifttime.
        /// </summary>
        /// 
        /// <param name="theTypeName">The object type name.</param>
        /// 
        /// <returns>
        /// The lifetime.
        /// </returns>
        public float GetBundleProgress(string theTypeName)
        {
            HintPanel i = null;
            if (bundles.TryGetValue(theTypeName, out i))
                return i.GetProgress();
            // An unknown type name gives 0, the same as a bundle with no progress.
            return 0f;
        }

        /// <summary>
        /// Unused objects.
        /// </summary>
        public void PrepareAll()
        {
            foreach (var i in bundles.Values)
                i.StopAll();
        }

        /// <summary>
        /// Resets (specified as reloadable) objects.
        /// </summary>
        public void ActivateAll()
        {
            foreach (var i in bundles.Values)
                i.ResumeAll();
        }

        /// <summary>
        /// (Specified as reloadable) objects.
        /// </summary>
        public void DeactivateAll()
        {
            foreach (var i in bundles.Values)
                i.PauseAll();
        }

        /// <summary>
        /// Tries to unloads the unused resource assoicated with the specified tags.
        /// 
        /// <param name="theTags">The resource tags.</param>
        /// </summary>
        public void UnloadUnusedByTags(params string[] theTags)
        {
            // The delegate is created once and cached in a static field, so repeat calls do not
            // allocate a new one.
            Resources.ResourceManager.Instance.ForEachResource<Resources.SoundResource>(theTags, cleanupAction != null ? cleanupAction : (cleanupAction = delegate(Resources.SoundResource g)
            {
                // Only loaded sounds with no players left are unloaded; ones still in use are
                // kept.
                if (g.IsLoaded() && g.GetLoadedSound().GetPlayerCount() == 0)
                    g.Unload();
            }));
        }

        static AssetManager()
        {
            // The single instance is created in the static constructor before first use.
            Instance = new AssetManager();
        }
    }
}
