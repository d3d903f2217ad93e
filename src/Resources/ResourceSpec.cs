/*
 * Plain holder for a resource's names, optional aliases, owning group, loaded and total counts and
 * an enabled flag. Each is exposed as a getter method, and all but names and aliases have a
 * same-named setter overload. Nothing here keeps LoadedCount within TotalCount or ties either
 * count to the group; callers set them. Both constructors start disabled.
 */
namespace Resources
{
    public class ResourceSpec
    {
        protected string[] NamesValue;
        protected string[] AliasesValue;
        protected ResourceGroup GroupValue;
        protected int LoadedCountValue;
        protected int TotalCountValue;

        protected bool IsEnabledValue;

        public ResourceSpec(string[] theNames)
        {
            // The array is kept as passed, not copied, so later changes by the caller show through
            // Names().
            NamesValue = theNames;
            IsEnabledValue = false;
        }

        public ResourceSpec(string[] theNames, string[] theAliases)
        {
            NamesValue = theNames;
            AliasesValue = theAliases;
            IsEnabledValue = false;
        }

        public string[] Names()
        {
            return NamesValue;
        }

        /// <summary>
        /// Null when the one-argument constructor was used.
        /// </summary>
        public string[] Aliases()
        {
            return AliasesValue;
        }

        public ResourceGroup Group()
        {
            return GroupValue;
        }

        public void Group(ResourceGroup value)
        {
            GroupValue = value;
        }

        public int LoadedCount()
        {
            return LoadedCountValue;
        }

        public void LoadedCount(int value)
        {
            LoadedCountValue = value;
        }

        public int TotalCount()
        {
            return TotalCountValue;
        }

        public void TotalCount(int value)
        {
            TotalCountValue = value;
        }

        public bool IsEnabled()
        {
            return IsEnabledValue;
        }

        public void IsEnabled(bool value)
        {
            IsEnabledValue = value;
        }
    }
}
