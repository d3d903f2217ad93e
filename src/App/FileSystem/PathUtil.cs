/*
 * Static helpers that swap forward and back slashes and wrap System.IO.Path calls, with the
 * combined and directory results converted to forward slashes. Every conversion reads the two
 * separator fields that the static constructor sets, so assigning those fields changes the
 * behaviour of every method at once. GetRootPrefix and StripRootPrefix split a path at its first
 * colon: one returns the part up to the colon plus the separators that follow it, and the other
 * returns what comes after.
 */
using UnityEngine;
using System;
using System.IO;

namespace App.FileSystem
{
public static class PathUtil
{
    /// <summary>
    /// Set to '/' and '\' by the static constructor. Both are public and writable, so every method
    /// sees any later assignment.
    /// </summary>
    public        static       char                                                 ForwardSlash;
    public        static       char                                                 BackSlash;
    
    public static string ToForwardSlashes(string a)
    {
        return (a.Replace(BackSlash, ForwardSlash));
    }
    
    public static string ToBackSlashes(string a)
    {
        return (a.Replace(ForwardSlash, BackSlash));
    }
    
    public static string ReplaceExtension(string a, string b)
    {
        return (System.IO.Path.ChangeExtension(a, b));
    }
    
    public static string CombineNormalized(string a, string b)
    {
        // If b is rooted, Path.Combine returns b alone, and the result is still converted to
        // forward slashes.
        return (System.IO.Path.Combine(a, b).Replace(BackSlash, ForwardSlash));
    }
    
    public static string GetDirectory(string a)
    {
        string s=System.IO.Path.GetDirectoryName(a);
        // Path.GetDirectoryName gives null or empty for a path with no directory part. Such
        // results are returned as they are, so Replace is never called on null.
        if(string.IsNullOrEmpty(s))
        {
            return (s);
        }
        return (s.Replace(BackSlash, ForwardSlash));
    }

    public static string GetExtension(string a)
    {
        return (System.IO.Path.GetExtension(a));
    }
    
    public static string GetFileName(string a)
    {
        return (System.IO.Path.GetFileName(a));
    }
    
    public static string GetBaseName(string a)
    {
        return (System.IO.Path.GetFileNameWithoutExtension(a));
    }
    
    public static string GetPathWithoutExtension(string a)
    {
        // Example: a/b/c.txt gives directory a/b and base name c, which combine to a/b/c. With no
        // directory part, Path.Combine returns the base name alone.
        return (CombineNormalized(System.IO.Path.GetDirectoryName(a), System.IO.Path.GetFileNameWithoutExtension(a)));
    }
    
    public static string GetRootPrefix(string a)
    {
        int pos=a.IndexOf(':');
        // A colon at index 0, or no colon at all, gives an empty prefix. Example: for C:\dir the
        // colon is at 1, one separator is skipped so pos stops at 3, and C:/ is returned.
        if(pos <= 0)
        {
            return (string.Empty);
        }
        pos++;
        for(;pos < a.Length;pos++)
        {
            if(a[pos] != ForwardSlash && a[pos] != BackSlash)
            {
                break;
            }
        }
        return (a.Substring(0, pos).Replace(BackSlash, ForwardSlash));
    }
    
    public static string StripRootPrefix(string a)
    {
        int pos=a.IndexOf(':');
        // A colon at index 0 is stripped too. Every separator right after the colon goes with it,
        // so C:\dir becomes dir, and the rest keeps its original slashes.
        if(pos >= 0)
        {
            pos++;
            for(;pos < a.Length;pos++)
            {
                if(a[pos] != ForwardSlash && a[pos] != BackSlash)
                {
                    break;
                }
            }
            return (a.Substring(pos));
        }
        return (a);
    }
    
    public static string NormalizeForward(string a)
    {
        if(string.IsNullOrEmpty(a))
        {
            return (a);
        }
        string path=a.Replace(BackSlash, ForwardSlash);
        // A one-character path such as / keeps its separator. Otherwise only one trailing
        // separator is dropped, so a// becomes a/.
        if(path.Length > 1)
        {
            if(path[path.Length - 1] == ForwardSlash)
            {
                path = path.Substring(0, path.Length - 1);
            }
        }
        return (path);
    }
    
    public static string NormalizeBack(string a)
    {
        if(string.IsNullOrEmpty(a))
        {
            return (a);
        }
        string path=a.Replace(ForwardSlash, BackSlash);
        // Same as NormalizeForward but with backslashes, so a/b/ becomes a\b.
        if(path.Length > 1)
        {
            if(path[path.Length - 1] == BackSlash)
            {
                path = path.Substring(0, path.Length - 1);
            }
        }
        return (path);
    }

    static PathUtil()
    {
        ForwardSlash = '/';
        BackSlash = '\\';
    }
}
}
