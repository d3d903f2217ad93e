namespace Assets
{
    using System;
    using Core2;

    /// <summary>
    /// Base source of audio which creates and keeps track of its players.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Item")]
    public class Sound : System.Collections.Generic.IEnumerable<AudioPlayer>, System.Collections.IEnumerable
    {
        protected float volume;
        protected float pan;

        protected object tag;

        protected System.Collections.Generic.List<AudioPlayer> players;

        protected PlayerEventHandler playerEvent;

        public Sound()
        {
            volume = 1f;

            players = new System.Collections.Generic.List<AudioPlayer>(1);
        }

        #region Virtual Members
        public virtual float Volume
        {
            get { return volume; }
            // The volume is clamped to [0, 1]; for example 1.5 becomes 1 and -0.2 becomes 0.
            set { volume = Math.Max(Math.Min(1, value), 0); }
        }

        public virtual float Pan
        {
            get { return pan; }
            // The pan is clamped to [-1, 1].
            set { pan = Math.Max(Math.Min(1, value), -1); }
        }

        /// <summary>
        /// The base source has no content: its length is zero and it is never valid, so derived
        /// sources override these.
        /// </summary>
        public virtual float Length
        {
            get { return 0f; }
        }

        public virtual bool IsValid
        {
            get { return false; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the number of players created from this source instance.
        /// </summary>
        public int GetPlayerCount() { return players.Count; }

        /// <summary>
        /// Gets the players created from this source instance.
        /// </summary>
        /// <param name="index"></param>
        public AudioPlayer GetPlayer(int index) { return players[index]; }

        /// <summary>
        /// Gets the attached user object to the source.
        /// </summary>
        public object GetTag() { return tag; }

        /// <summary>
        /// Sets the attached object to the source.
        /// </summary>
        public void SetTag(object v) { tag = v; }

        public event PlayerEventHandler PlayerChanged
        {
            add
            {
                // Removing the handler before adding it keeps each handler registered at most
                // once, so adding it twice still yields one call.
                playerEvent -= value;
                playerEvent += value;
            }
            remove
            {
                playerEvent -= value;
            }
        }

        /// <summary>
        /// Creates a player for this source and keeps track of it.
        /// </summary>
        public AudioPlayer CreatePlayer()
        {
            AudioPlayer player = CreatePlayerRaw();
            // A null player means none could be created; it is returned without being tracked.
            if (player != null)
            {
                players.Add(player);
                // The subscription lets a disposed player remove itself from the list.
                player.StateChanged += new PlayerStateHandler(OnPlayerEvent);
            }
            return player;
        }

        /// <summary>
        /// Notifies the listeners and clears all players of this source.
        /// </summary>
        public void ReleasePlayers()
        {
            if (playerEvent != null)
            {
                // Listeners are notified before the players are disposed, and before DisposeRaw
                // drops the handlers.
                playerEvent(this, PlayerEventArgs.Released);
            }
            DisposeRaw();
        }

        /// <summary>
        /// The function creates a player to output the content of this source.
        /// </summary>
        protected virtual AudioPlayer CreatePlayerRaw()
        {
            return null;
        }

        /// <summary>
        /// The function is called to clear all resources used by the source.
        /// </summary>
        protected virtual void DisposeRaw()
        {
            int count = players.Count;
            // The loop runs backwards, so the remaining indices stay valid if a disposal raises
            // Disposed and removes that player from the list.
            for (int i = (count - 1); i >= 0; --i)
            {
                players[i].Release();
            }
            // Clearing drops any player that did not remove itself.
            players.Clear();

            // All PlayerChanged subscribers are dropped.
            playerEvent = null;

            tag = null;
        }

        protected virtual void OnPlayerEvent(AudioPlayer player, PlayerState type)
        {
            switch (type)
            {
                case PlayerState.Disposed:
                    {
                        // A new delegate with the same target and method compares equal, so this
                        // removes the earlier subscription.
                        player.StateChanged -= new PlayerStateHandler(OnPlayerEvent);
                        players.Remove(player);
                        break;
                    }
            }
        }

        #region Private Mehtod
        System.Collections.Generic.IEnumerator<AudioPlayer> System.Collections.Generic.IEnumerable<AudioPlayer>.GetEnumerator()
        {
            return players.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return players.GetEnumerator();
        }
        #endregion
        #endregion
    }
}
