namespace Resources
{
    /// <summary>
    /// Names and aliases for a set of resources together with their group and load counters; it
    /// starts disabled.
    /// </summary>
    public class ResourceSpec
    {
        protected string[] NamesValue;
        protected string[] AliasesValue;
        protected ResourceGroup GroupValue;
        protected int LoadedCountValue;
        protected int TotalCountValue;

        protected bool IsEnabledValue;

        /// <summary>
        /// The array is stored as given, not copied, and Aliases stays null with this constructor.
        /// </summary>
        public ResourceSpec(string[] theNames)
        {
            NamesValue = theNames;
            IsEnabledValue = false;
        }

        public ResourceSpec(string[] theNames, string[] theAliases)
        {
            NamesValue = theNames;
            AliasesValue = theAliases;
            IsEnabledValue = false;
        }

        public string[] Names
        {
            get
            {
                return NamesValue;
            }
        }

        public string[] Aliases
        {
            get
            {
                return AliasesValue;
            }
        }

        public ResourceGroup Group
        {
            get
            {
                return GroupValue;
            }
            set
            {
                GroupValue = value;
            }
        }

        public int LoadedCount
        {
            get
            {
                return LoadedCountValue;
            }
            set
            {
                LoadedCountValue = value;
            }
        }

        public int TotalCount
        {
            get
            {
                return TotalCountValue;
            }
            set
            {
                TotalCountValue = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return IsEnabledValue;
            }
            set
            {
                IsEnabledValue = value;
            }
        }
    }
}
