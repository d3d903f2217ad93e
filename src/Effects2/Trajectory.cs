/*
 * Defines the data and runtime pieces of a particle effect. Trajectory is a keyframe holding
 * fourteen animatable emitter settings, with interpolation, copying and indexed attribute read,
 * write and default checks. ResourcePool is a process-wide singleton that loads one prototype
 * Effect per file in a directory and hands out reusable instances, keyed by lower-cased base file
 * name. Effect wraps a RootModule, rebuilds a pose from its orientation and scale, and folds play
 * and emitter notifications from its scene nodes into one started/stopped callback. Projectile
 * steps a SequencePlayer, takes multipliers from ColorTint keyframes, and integrates motion into a
 * transformed quad that Render submits; its Emitter must be set before a track is assigned.
 */
using System;
using System.Collections.Generic;
using App.Logging2;
using App.FileSystem;
using Components;
using Components2;
using Geometry;
using Geometry2;
using Data2;
using Serialization;
using Pools;
using Animation;
using Core2;
using Elements;

namespace Effects2
{
    /// <summary>
    /// Keyframe for emitter placement. The Display accessor pairs convert between stored radians
    /// and degrees, the plain accessors store raw values, and Rate doubles as a duration through
    /// its reciprocal. Every field also travels through the indexed attribute methods.
    /// </summary>
    public class Trajectory : EmitterPlacement
    {
        /// <summary>
        /// Fields follow the defaults set in Expose and checked in IsDefaultAttribute: Normal blend
        /// mode, Rate 0.1, Scale 1, and 0 for every other float.
        /// </summary>
        protected BlendMode blendMode; protected float Opacity; protected float Brightness; protected float Contrast; protected float Rate; protected float Offset3; protected float Spread; protected float Hue; protected float Saturation; protected float Lightness; protected float Tint; protected float Scale; protected float Skew; protected float Twist; private static readonly AttributeNameTable attributeNames;
        public Trajectory()
        {
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public BlendMode GetBlendMode()
        {
            return this.blendMode;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetBlendMode( BlendMode a )
        {
            this.blendMode = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetOpacity()
        {
            return this.Opacity;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetOpacity( float a )
        {
            this.Opacity = a;
        }

        /// <summary>
        /// The Display accessors convert stored radians to degrees. A stored value of pi/2 reads as
        /// 90, and setting 180 stores pi.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName ]
        public float GetOpacityDisplay()
        {
            return MathUtil.RadiansToDegrees( this.Opacity );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetOpacityDisplay( float a )
        {
            this.Opacity = MathUtil.DegreesToRadians( a );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetBrightness()
        {
            return this.Brightness;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetBrightness( float a )
        {
            this.Brightness = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetBrightnessDisplay()
        {
            return MathUtil.RadiansToDegrees( this.Brightness );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetBrightnessDisplay( float a )
        {
            this.Brightness = MathUtil.DegreesToRadians( a );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetContrast()
        {
            return this.Contrast;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetContrast( float a )
        {
            this.Contrast = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetContrastDisplay()
        {
            return MathUtil.RadiansToDegrees( this.Contrast );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetContrastDisplay( float a )
        {
            this.Contrast = MathUtil.DegreesToRadians( a );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetRate()
        {
            return this.Rate;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetRate( float a )
        {
            this.Rate = a;
        }

        /// <summary>
        /// Duration is derived as the reciprocal of Rate and is not stored. The default Rate of 0.1
        /// gives a duration of 10, and a Rate of 0 reports a duration of 0 instead of dividing by
        /// zero.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName ]
        public float GetDuration()
        {
            if ( !Rate.Equals( 0f ) )
            {
                return 1f / this.Rate;
            }
            return 0f;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetDuration( float a )
        {
            // A duration of 0 is ignored and leaves Rate unchanged. Any other value stores its
            // reciprocal, so setting 4 gives a Rate of 0.25.
            if ( !a.Equals( 0f ) )
            {
                this.Rate = 1f / a;
            }
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetOffset2()
        {
            return this.Offset3;
        }

        /// <summary>
        /// This setter is paired with GetOffset2 and writes the Offset3 field.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetOffset( float a )
        {
            this.Offset3 = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetSpread()
        {
            return this.Spread;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetSpread( float a )
        {
            this.Spread = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetHueDisplay()
        {
            return MathUtil.RadiansToDegrees( this.Hue );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetHueDisplay( float a )
        {
            this.Hue = MathUtil.DegreesToRadians( a );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetHue()
        {
            return this.Hue;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetHue( float a )
        {
            this.Hue = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetSaturationDisplay()
        {
            return MathUtil.RadiansToDegrees( this.Saturation );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetSaturationDisplay( float a )
        {
            this.Saturation = MathUtil.DegreesToRadians( a );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetSaturation()
        {
            return this.Saturation;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetSaturation( float a )
        {
            this.Saturation = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetLightnessDisplay()
        {
            return MathUtil.RadiansToDegrees( this.Lightness );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetLightnessDisplay( float a )
        {
            this.Lightness = MathUtil.DegreesToRadians( a );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetLightness()
        {
            return this.Lightness;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetLightness( float a )
        {
            this.Lightness = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetTintDisplay()
        {
            return MathUtil.RadiansToDegrees( this.Tint );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetTintDisplay( float a )
        {
            this.Tint = MathUtil.DegreesToRadians( a );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetTint()
        {
            return this.Tint;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetTint( float a )
        {
            this.Tint = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetScale()
        {
            return this.Scale;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetScale( float a )
        {
            this.Scale = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetSkew()
        {
            return this.Skew;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetSkew( float a )
        {
            this.Skew = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetTwist()
        {
            return this.Twist;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetTwist( float a )
        {
            this.Twist = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetTwistDisplay()
        {
            return MathUtil.RadiansToDegrees( this.Twist );
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetTwistDisplay( float a )
        {
            this.Twist = MathUtil.DegreesToRadians( a );
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Resets this keyframe after the base has reset its own state. The values written here
        /// must stay in step with IsDefaultAttribute, or freshly exposed keyframes would be
        /// reported as non-default.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            this.blendMode = BlendMode.Normal;
            this.Opacity = 0f;
            this.Brightness = 0f;
            this.Contrast = 0f;
            this.Rate = 0.1f;
            this.Offset3 = 0f;
            this.Spread = 0f;
            this.Hue = 0f;
            this.Saturation = 0f;
            this.Lightness = 0f;
            this.Tint = 0f;
            this.Scale = 1f;
            this.Skew = 0f;
            this.Twist = 0f;
        }

        /// <summary>
        /// Fields are copied only when the source is a Trajectory, and they are copied before the
        /// base copy runs. The return value is whatever base.Copy returns, so Clone gets the same
        /// object back.
        /// </summary>
        public override ICopyable Copy( ICopyable a )
        {
            Trajectory o = a as Trajectory;
            if ( o != null )
            {
                this.SetBlendMode( o.blendMode );
                this.SetOpacity( o.Opacity );
                this.SetBrightness( o.Brightness );
                this.SetContrast( o.Contrast );
                this.SetRate( o.Rate );
                this.SetOffset( o.Offset3 );
                this.SetSpread( o.Spread );
                this.SetHue( o.Hue );
                this.SetSaturation( o.Saturation );
                this.SetLightness( o.Lightness );
                this.SetTint( o.Tint );
                this.SetScale( o.Scale );
                this.SetSkew( o.Skew );
                this.SetTwist( o.Twist );
            }
            return base.Copy( a );
        }

        public override ICopyable Clone()
        {
            // Clone builds a fresh instance and copies this one into it, so every field, including
            // blendMode, matches the source.
            return new Trajectory().Copy( this );
        }

        /// <summary>
        /// Writes the blend of two keyframes into this instance. Every float goes through
        /// EasingMath.Lerp with the same g, so g of 0 reproduces the first keyframe. If either
        /// keyframe is not a Trajectory, this type's fields are left untouched, but the base still
        /// interpolates.
        /// </summary>
        public override bool Lerp( Keyframe a, Keyframe b, float g )
        {
            Trajectory o = a as Trajectory;
            Trajectory o2 = b as Trajectory;
            if ( o != null && o2 != null )
            {
                // The blend mode is discrete, so it keeps the first keyframe's value until g
                // reaches 1.
                this.blendMode = ( ( g < 1 ) ? o.blendMode : o2.blendMode );
                this.Opacity = EasingMath.Lerp( o.Opacity, o2.Opacity, g );
                this.Brightness = EasingMath.Lerp( o.Brightness, o2.Brightness, g );
                this.Contrast = EasingMath.Lerp( o.Contrast, o2.Contrast, g );
                this.Rate = EasingMath.Lerp( o.Rate, o2.Rate, g );
                this.Offset3 = EasingMath.Lerp( o.Offset3, o2.Offset3, g );
                this.Spread = EasingMath.Lerp( o.Spread, o2.Spread, g );
                this.Hue = EasingMath.Lerp( o.Hue, o2.Hue, g );
                this.Saturation = EasingMath.Lerp( o.Saturation, o2.Saturation, g );
                this.Lightness = EasingMath.Lerp( o.Lightness, o2.Lightness, g );
                this.Tint = EasingMath.Lerp( o.Tint, o2.Tint, g );
                this.Scale = EasingMath.Lerp( o.Scale, o2.Scale, g );
                this.Skew = EasingMath.Lerp( o.Skew, o2.Skew, g );
                this.Twist = EasingMath.Lerp( o.Twist, o2.Twist, g );
            }
            return base.Lerp( a, b, g );
        }

        /// <summary>
        /// A name is first looked up in the attribute name table, and the position found is shifted
        /// past the base range by adding 11. "Type", at table position 0, becomes 11, and "Time"
        /// becomes 12. Names missing from the table are then checked against the fixed strings.
        /// Anything else goes to the base class.
        /// </summary>
        public override int GetAttributeIndex( string a )
        {
            int num = Trajectory.attributeNames.IndexOf( a );
            if ( num >= 0 )
            {
                return num + 11;
            }
            // Fixed names map to indexes 16 through 21. They are checked only after the table
            // lookup fails, so a name present in both resolves through the table.
            string text;
            if ( ( text = a ) != null )
            {
                if ( text == ("Effect_RecorderData" ) )
                {
                    return 16;
                }
                if ( text == ("Position" ) )
                {
                    return 17;
                }
                if ( text == ("Rotation" ) )
                {
                    return 18;
                }
                if ( text == ("Scale" ) )
                {
                    return 19;
                }
                if ( text == ("Alpha" ) )
                {
                    return 20;
                }
                if ( text == ("Color" ) )
                {
                    return 21;
                }
            }
            return base.GetAttributeIndex( a );
        }

        /// <summary>
        /// Indexes 11 through 24 map back to table positions 0 through 13. Index 11 returns "Type"
        /// and 24 returns "Time Scale". Lower or higher indexes are resolved by the base class.
        /// </summary>
        public override string GetAttributeName( int a )
        {
            if ( a >= 11 && a < 25 )
            {
                return Trajectory.attributeNames.GetName( a - 11 );
            }
            return base.GetAttributeName( a );
        }

        /// <summary>
        /// The count covers the base range together with the fourteen entries that start at index
        /// 11.
        /// </summary>
        public override int GetAttributeCount()
        {
            return 25;
        }

        /// <summary>
        /// Each recognised index reads exactly one value from the reader into its field and reports
        /// true. Every float is read as a single. Indexes this type does not handle are passed to
        /// the base, whose result is returned unchanged.
        /// </summary>
        public override bool SetAttribute( int a, AttributeReader b )
        {
            switch ( ( AttributeIndex )a )
            {
                case AttributeIndex.BlendMode:
                {
                    // The blend mode is stored as an int, and GetAttribute writes it back as one.
                    this.blendMode = ( ( BlendMode )ReaderExtensions.ReadInt32( b ) );
                    return true;
                }
                case AttributeIndex.Opacity:
                {
                    this.Opacity = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Brightness:
                {
                    this.Brightness = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Contrast:
                {
                    this.Contrast = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Rate:
                {
                    this.Rate = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Offset:
                {
                    this.Offset3 = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Spread:
                {
                    this.Spread = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Hue:
                {
                    this.Hue = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Saturation:
                {
                    this.Saturation = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Lightness:
                {
                    this.Lightness = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Tint:
                {
                    this.Tint = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Scale:
                {
                    this.Scale = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Skew:
                {
                    this.Skew = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                case AttributeIndex.Twist:
                {
                    this.Twist = ReaderExtensions.ReadSingle( b );
                    return true;
                }
                default:
                {
                    return base.SetAttribute( a, b );
                }
            }
        }

        /// <summary>
        /// Mirrors SetAttribute case by case. Each field is written as the same type it is read as,
        /// so a value written here reads back unchanged.
        /// </summary>
        public override bool GetAttribute( int a, AttributeWriter b )
        {
            switch ( ( AttributeIndex )a )
            {
                case AttributeIndex.BlendMode:
                {
                    b.Write( ( int )this.blendMode );
                    return true;
                }
                case AttributeIndex.Opacity:
                {
                    b.Write( this.Opacity );
                    return true;
                }
                case AttributeIndex.Brightness:
                {
                    b.Write( this.Brightness );
                    return true;
                }
                case AttributeIndex.Contrast:
                {
                    b.Write( this.Contrast );
                    return true;
                }
                case AttributeIndex.Rate:
                {
                    b.Write( this.Rate );
                    return true;
                }
                case AttributeIndex.Offset:
                {
                    b.Write( this.Offset3 );
                    return true;
                }
                case AttributeIndex.Spread:
                {
                    b.Write( this.Spread );
                    return true;
                }
                case AttributeIndex.Hue:
                {
                    b.Write( this.Hue );
                    return true;
                }
                case AttributeIndex.Saturation:
                {
                    b.Write( this.Saturation );
                    return true;
                }
                case AttributeIndex.Lightness:
                {
                    b.Write( this.Lightness );
                    return true;
                }
                case AttributeIndex.Tint:
                {
                    b.Write( this.Tint );
                    return true;
                }
                case AttributeIndex.Scale:
                {
                    b.Write( this.Scale );
                    return true;
                }
                case AttributeIndex.Skew:
                {
                    b.Write( this.Skew );
                    return true;
                }
                case AttributeIndex.Twist:
                {
                    b.Write( this.Twist );
                    return true;
                }
                default:
                {
                    return base.GetAttribute( a, b );
                }
            }
        }

        /// <summary>
        /// Reports whether a field still holds its Expose default. Floats are compared exactly with
        /// Equals, so a Rate of 0.1000001 is not default, and neither is a NaN.
        /// </summary>
        public override bool IsDefaultAttribute( int a )
        {
            switch ( ( AttributeIndex )a )
            {
                case AttributeIndex.BlendMode:
                {
                    return this.blendMode == BlendMode.Normal;
                }
                case AttributeIndex.Opacity:
                {
                    return this.Opacity.Equals( 0f );
                }
                case AttributeIndex.Brightness:
                {
                    return this.Brightness.Equals( 0f );
                }
                case AttributeIndex.Contrast:
                {
                    return this.Contrast.Equals( 0f );
                }
                case AttributeIndex.Rate:
                {
                    return this.Rate.Equals( 0.1f );
                }
                case AttributeIndex.Offset:
                {
                    return this.Offset3.Equals( 0f );
                }
                case AttributeIndex.Spread:
                {
                    return this.Spread.Equals( 0f );
                }
                case AttributeIndex.Hue:
                {
                    return this.Hue.Equals( 0f );
                }
                case AttributeIndex.Saturation:
                {
                    return this.Saturation.Equals( 0f );
                }
                case AttributeIndex.Lightness:
                {
                    return this.Lightness.Equals( 0f );
                }
                case AttributeIndex.Tint:
                {
                    return this.Tint.Equals( 0f );
                }
                case AttributeIndex.Scale:
                {
                    return this.Scale.Equals( 1f );
                }
                case AttributeIndex.Skew:
                {
                    return this.Skew.Equals( 0f );
                }
                case AttributeIndex.Twist:
                {
                    return this.Twist.Equals( 0f );
                }
                default:
                {
                    return base.IsDefaultAttribute( a );
                }
            }
        }

        /// <summary>
        /// Builds the name table once per process. Its entry order fixes the indexes handed out by
        /// GetAttributeIndex and GetAttributeName, so reordering entries renumbers the attributes.
        /// </summary>
        static Trajectory()
        {
            Trajectory.attributeNames = new AttributeNameTable( new string[] { "Type",
             "Time",
             "Duration",
             "Delay",
             "Fixed Delta",
             "Fixed Delta Sec",
             "Position X",
             "Position Y",
             "Position Z",
             "Rotation X",
             "Rotation Y",
             "Rotation Z",
             "Visible",
             "Time Scale"} );
        }
    }

    /// <summary>
    /// Pools Effect instances per loaded file. The bottom entry of each stack is the prototype
    /// loaded from disk, and any entries above it are released instances waiting for reuse.
    /// </summary>
    public class ResourcePool
    {
        /// <summary>
        /// Maps each lower-cased base file name to its stack. Each stack always holds at least its
        /// prototype.
        /// </summary>
        protected Dictionary<string, Stack<Effect>> pools;
        /// <summary>
        /// The constructor is protected, so this static instance is the only pool created within
        /// this class.
        /// </summary>
        public static readonly ResourcePool Instance;
        protected ResourcePool()
        {
            this.pools = new Dictionary<string, Stack<Effect>>();
        }

        /// <summary>
        /// Clears the pools before listing the directory, so a missing directory leaves the pool
        /// empty and returns false after logging the path. Files that fail to load are skipped
        /// without affecting the result, so true means only that the directory could be listed.
        /// </summary>
        public bool LoadDirectory( string a )
        {
            string text = a;
            this.ClearPools();
            string[] array = FileSystemHelper.GetFiles( text );
            if ( array == null )
            {
                LogSinkRegistry.WriteFormatToDefault( "FileNamePathRecorder No Exist:{0}", new object[] { text } );
                return false;
            }
            string[] array2 = array;
            for ( int i = 0; i < array2.Length; i++ )
            {
                string b = array2[ i ];
                this.LoadFile( b );
            }
            return true;
        }
        public void ClearPools()
        {
            this.pools.Clear();
        }
        /// <summary>
        /// Loads one file into a new Effect. On a load failure nothing is added and false is
        /// returned. On success the effect is tagged with its key and becomes the only entry of a
        /// new stack.
        /// </summary>
        protected bool LoadFile( string a )
        {
            Effect animation = new Effect();
            if ( !animation.Load( a ) )
            {
                return false;
            }
            // Keys are the lower-cased base file name, so lookups are case-insensitive only
            // because Acquire and the tag use the same lower-casing.
            string key = PathUtil.GetBaseName( a ).ToLower();
            animation.SetTag( key );
            Stack<Effect> stack = new Stack<Effect>();
            stack.Push( animation );
            // Two files whose base names differ only by case or extension share a key, and the
            // later one replaces the earlier entry.
            this.pools[ key ] = stack;
            return true;
        }
        /// <summary>
        /// Returns null when no pool matches the lower-cased name. When a pool does match, the
        /// caller gets either a recycled instance or a fresh clone of the prototype, tagged so that
        /// Release can return it.
        /// </summary>
        public Effect Acquire( string a )
        {
            Stack<Effect> stack = null;
            if ( !this.pools.TryGetValue( a.ToLower(), out stack ) )
            {
                return null;
            }
            Effect animation = null;
            // A pooled instance is popped only while more than one entry remains. The last entry
            // is the prototype, which is cloned instead, so the source definition is never mutated
            // by a caller.
            if ( stack.Count > 1 )
            {
                animation = stack.Pop();
                // Released instances are rewound on reuse, not on release.
                animation.Rewind();
            }
            else
            {
                animation = ( stack.Peek().Clone() as Effect );
            }
            // The tag is what Release uses to find the stack, so it must match the pool key.
            animation.SetTag( a.ToLower() );
            return animation;
        }
        /// <summary>
        /// Returns false for an instance whose tag is null or does not match a pool key. Accepted
        /// instances go on top of their stack, where Acquire will pop them before it falls back to
        /// cloning the prototype.
        /// </summary>
        public bool Release( Effect a )
        {
            Stack<Effect> stack = null;
            // An instance whose tag is missing or names no pool is refused and not pooled.
            if ( a.GetTag() == null || !this.pools.TryGetValue( a.GetTag().ToString(), out stack ) )
            {
                return false;
            }
            // The listener is dropped so that a pooled instance cannot notify its previous owner
            // when it is reused.
            a.SetStateChanged( null );
            stack.Push( a );
            return true;
        }
        static ResourcePool()
        {
            ResourcePool.Instance = new ResourcePool();
        }
    }

    /// <summary>
    /// Element that owns a RootModule as its root node. Playback commands are forwarded to that
    /// root. Played and Stopped events from every scene node, plus started and stopped
    /// notifications from emitters, are counted so that the stateChanged callback fires only on the
    /// transitions to and from fully idle.
    /// </summary>
    public class Effect : Elements.Element
    {
        public const string BodyName = "body";
        /// <summary>
        /// pose is the scale and translation matrix rebuilt from orientation and scale. playCount
        /// counts node Played events minus Stopped events. pauseDepth counts emitter Started
        /// notifications minus Stopped ones. stateChanged receives the combined start and stop
        /// transitions.
        /// </summary>
        protected Vector22 orientation; protected float scale; protected Matrix3x3 pose = new Matrix3x3( true ); protected int playCount; protected int pauseDepth; protected ActionCallback stateChanged; private static readonly AttributeNameTable attributeNames;
        [System.Runtime.CompilerServices.SpecialName ]
        public Vector22 GetOrientation()
        {
            return this.orientation;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetOrientation( Vector22 a )
        {
            // Changes mark pending flag 2 only when the value differs, so repeated sets do not
            // force a pose rebuild.
            if ( this.orientation != a )
            {
                this.orientation = a;
                this.AddPendingFlags( 2u );
            }
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetScale()
        {
            return this.scale;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetScale( float a )
        {
            // The same change check applies to scale. Float Equals compares exactly, so any
            // difference marks the pose dirty.
            if ( !this.scale.Equals( a ) )
            {
                this.scale = a;
                this.AddPendingFlags( 2u );
            }
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public Matrix3x3 GetPose()
        {
            return this.pose;
        }
        /// <summary>
        /// True while at least one scene node has reported Played without a matching Stopped.
        /// Emitter notifications tracked in pauseDepth do not affect this.
        /// </summary>
        public bool IsPlay
        {
            get
            {
                return this.playCount > 0;
            }
        }
        /// <summary>
        /// Returns null if the root node is not a RootModule.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName ]
        public RootModule GetPlayer()
        {
            return this.rootNode as RootModule;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public ActionCallback GetStateChanged()
        {
            return this.stateChanged;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public void SetStateChanged( ActionCallback a )
        {
            this.stateChanged = a;
        }

        /// <summary>
        /// The root's back reference to this effect is cleared and the callback dropped before base
        /// disposal, so neither outlives the effect.
        /// </summary>
        public override void Dispose()
        {
            bool flag = this.rootNode != null;
            if ( flag )
            {
                this.rootNode.SetModule( null );
            }
            this.stateChanged = null;
            base.Dispose();
        }
        /// <summary>
        /// The root module is created only on the first Expose and reused afterwards. It is added
        /// as a child, exposed, and pointed back at this effect before the counters are reset to
        /// zero.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            if ( this.rootNode == null )
            {
                this.rootNode = new RootModule();
            }
            base.Add( this.rootNode );
            this.rootNode.Expose();
            this.rootNode.SetModule( this );
            // These defaults match the condition OnStateUpdate uses to skip scaling and
            // translation.
            this.orientation = Vector22.Zero;
            this.scale = 1f;
            this.pose.SetIdentity();
            this.playCount = 0;
            this.pauseDepth = 0;
            this.displayMode = Size.Zero;
        }
        /// <summary>
        /// Orientation and scale are assigned directly instead of through the setters, so this step
        /// adds no pending flag itself. After the base copy, handlers are attached to every node
        /// under the root, so copied nodes report to this effect rather than to the source.
        /// </summary>
        public override ICopyable Copy( ICopyable a )
        {
            Effect animation = a as Effect;
            if ( animation != null )
            {
                this.orientation = animation.orientation;
                this.scale = animation.scale;
            }
            base.Copy( a );
            if ( this.rootNode != null )
            {
                this.rootNode.ForEachNodePreorder<SceneNode>( new Action<SceneNode>( this.AttachHandlers ) );
            }
            return this;
        }
        public override ICopyable Clone()
        {
            return new Effect().Copy( this ) as Effect;
        }
        /// <summary>
        /// Returns the shared NodePool instance.
        /// </summary>
        public override RenderHandle __n356e0e7bbe58dcee242169c5()
        {
            return NodePool.Instance;
        }

        /// <summary>
        /// Runs only when pending flag 2 is set by SetOrientation or SetScale. The pose is rebuilt
        /// from identity, with the scale applied before the translation, and the root module is
        /// then marked dirty with flag 32. A scale of 1 or a zero orientation skips that step.
        /// </summary>
        protected override void OnStateUpdate()
        {
            if ( ( this.pendingFlags & 2u ) != 0u )
            {
                this.pose.SetIdentity();
                bool flag = !this.scale.Equals( 1f );
                if ( flag )
                {
                    this.pose.Scale( this.scale, this.scale );
                }
                bool flag2 = this.orientation != Vector22.Zero;
                if ( flag2 )
                {
                    this.pose.Translate( this.orientation );
                }
                bool flag3 = this.rootNode != null;
                if ( flag3 )
                {
                    this.rootNode.MarkDirty( 32u );
                }
            }
        }

        /// <summary>
        /// Started fires only when both counters are zero before this node is counted. If two nodes
        /// play, only the first raises Started and playCount ends at 2.
        /// </summary>
        protected virtual void OnPlayStarted( SceneNode a )
        {
            bool flag = this.stateChanged != null && this.playCount == 0 && this.pauseDepth == 0;
            if ( flag )
            {
                this.stateChanged( this, ActionState.Started );
            }
            this.playCount++;
        }
        /// <summary>
        /// The count is decremented first, so Stopped fires only for the event that brings both
        /// counters back to zero. With playCount 2, the first stop leaves 1 and stays silent, and
        /// the second reaches 0 and raises Stopped.
        /// </summary>
        protected virtual void OnPlayStopped( SceneNode a )
        {
            this.playCount--;
            bool flag = this.stateChanged != null && this.playCount == 0 && this.pauseDepth == 0;
            if ( flag )
            {
                this.stateChanged( this, ActionState.Stopped );
            }
        }
        /// <summary>
        /// Emitter started and stopped notifications use pauseDepth with the same zero checks as
        /// node play events. An emitter that starts while nothing else is running therefore raises
        /// Started, and the effect reports Stopped only after both counts return to zero. Other
        /// notification kinds are ignored.
        /// </summary>
        protected virtual void OnStateChanged( ParticleEmitter a, NotifyKind b )
        {
            NotifyKind kind = b;
            switch ( kind )
            {
                case NotifyKind.Started:
                {
                    bool flag = this.stateChanged != null && this.playCount == 0 && this.pauseDepth == 0;
                    if ( flag )
                    {
                        this.stateChanged( this, ActionState.Started );
                    }
                    this.pauseDepth++;
                    break;
                }
                case NotifyKind.Stopped:
                {
                    this.pauseDepth--;
                    bool flag2 = this.stateChanged != null && this.playCount == 0 && this.pauseDepth == 0;
                    if ( flag2 )
                    {
                        this.stateChanged( this, ActionState.Stopped );
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Each node accepted by the base is first rewound with false as the argument.
        /// </summary>
        public override bool AcceptAnyNode( ICopyable a, ICopyable b )
        {
            SceneNode node = b as SceneNode;
            if ( node != null )
            {
                node.Rewind( false );
            }
            return base.AcceptAnyNode( a, b );
        }

        /// <summary>
        /// Subscribes this effect to a node's Played and Stopped events. For emitters it also
        /// combines OnStateChanged into the existing state handler rather than replacing it, so
        /// earlier listeners keep receiving notifications.
        /// </summary>
        protected virtual void AttachHandlers( SceneNode a )
        {
            a.Played += new StateHandler( this.OnPlayStarted );
            a.Stopped += new StateHandler( this.OnPlayStopped );
            ParticleEmitter emitter = a as ParticleEmitter;
            if ( emitter != null )
            {
                emitter.SetStateChangedHandler( (NotifyHandler)Delegate.Combine( emitter.GetStateChangedHandler(), new NotifyHandler( this.OnStateChanged ) ) );
            }
        }

        /// <summary>
        /// Runs after the base has finished loading, so the whole node tree exists when handlers
        /// are attached in preorder.
        /// </summary>
        protected override void OnLoaded( string a )
        {
            base.OnLoaded( a );
            this.rootNode.ForEachNodePreorder<SceneNode>( new Action<SceneNode>( this.AttachHandlers ) );
        }


        /// <summary>
        /// Table positions are shifted by one, so "Body" becomes index 1. Other names are resolved
        /// by the base.
        /// </summary>
        public override int GetAttributeIndex( string a )
        {
            int num = Effect.attributeNames.IndexOf( a );
            if ( num >= 0 )
            {
                return num + 1;
            }
            return base.GetAttributeIndex( a );
        }
        /// <summary>
        /// Only index 1 is answered from this type's table. Every other index goes to the base.
        /// </summary>
        public override string GetAttributeName( int a )
        {
            if ( a >= 1 && a < 2 )
            {
                return Effect.attributeNames.GetName( a - 1 );
            }
            return base.GetAttributeName( a );
        }
        /// <summary>
        /// The count covers index 0 from the base and index 1 for Body.
        /// </summary>
        public override int GetAttributeCount()
        {
            return 2;
        }

        public override bool SetAttribute( int a, AttributeReader b )
        {
            AttributeKind kind = ( AttributeKind )a;
            // Body is accepted without reading, writing or changing anything, and always counts as
            // default.
            if ( kind == AttributeKind.Body )
            {
                return true;
            }
            return base.SetAttribute( a, b );
        }

        public override bool GetAttribute( int a, AttributeWriter b )
        {
            AttributeKind kind = ( AttributeKind )a;
            if ( kind == AttributeKind.Body )
            {
                return true;
            }
            return base.GetAttribute( a, b );
        }

        public override bool IsDefaultAttribute( int a )
        {
            AttributeKind kind = ( AttributeKind )a;
            if ( kind == AttributeKind.Body )
            {
                return true;
            }
            return base.IsDefaultAttribute( a );
        }
        /// <summary>
        /// This and the following playback commands forward to the root only when it is a
        /// SceneNode. Otherwise they do nothing. Starting is done through Advance, and Resume calls
        /// Restart on the node.
        /// </summary>
        public void Start()
        {
            SceneNode node = this.rootNode as SceneNode;
            if ( node != null )
            {
                node.Advance();
            }
        }

        public void Start( Distance a )
        {
            SceneNode node = this.rootNode as SceneNode;
            if ( node != null )
            {
                node.Advance( a );
            }
        }

        public void Pause()
        {
            SceneNode node = this.rootNode as SceneNode;
            if ( node != null )
            {
                node.Pause();
            }
        }

        public void Resume()
        {
            SceneNode node = this.rootNode as SceneNode;
            if ( node != null )
            {
                node.Restart();
            }
        }

        public void Stop()
        {
            SceneNode node = this.rootNode as SceneNode;
            if ( node != null )
            {
                node.Stop();
            }
        }

        public void Rewind()
        {
            SceneNode node = this.rootNode as SceneNode;
            if ( node != null )
            {
                node.Rewind();
            }
        }

        public void Finish()
        {
            SceneNode node = this.rootNode as SceneNode;
            if ( node != null )
            {
                node.Finish();
            }
        }
        /// <summary>
        /// Builds the single-entry name table once per process.
        /// </summary>
        static Effect()
        {
            Effect.attributeNames = new AttributeNameTable( new string[] { "Body" } );
        }
    }

    /// <summary>
    /// One sprite particle. Its SequencePlayer drives keyframes whose ColorTint values become
    /// per-step multipliers, and each playing step integrates spin, orientation, scale and angle
    /// into a matrix that positions a quad sized to the texture cell.
    /// </summary>
    public class Projectile
    {
        /// <summary>
        /// The playback clock. Its Started and Stopped events are forwarded to the emitter host,
        /// and each change applies the current keyframe.
        /// </summary>
        protected SequencePlayer timeline;
        /// <summary>
        /// Base values set by the emitter and copied into the running state by Reset. The drag
        /// value becomes the linear speed stored in acceleration.
        /// </summary>
        protected Vector22 baseOrientation; protected float baseScale; protected float baseSpin;
        protected Vector22 spinRate; protected float drag; protected float weight; protected float gravity;
        /// <summary>
        /// Running state advanced by Integrate. currentOrientation and angle accumulate, while
        /// currentScale is recomputed every step.
        /// </summary>
        protected Vector22 currentOrientation; protected Vector22 pivot; protected float currentScale; protected float angle;
        protected float angularVelocity;
        protected Vector22 rotationStep;
        protected float acceleration; protected float momentum; protected float force;
        protected Color2 intensity;
        /// <summary>
        /// Multipliers and cell index taken from ColorTint keyframes. The multipliers default to 1,
        /// so a clip without tint keys leaves the motion unscaled.
        /// </summary>
        protected uint seed; protected float bias; protected float multiplier; protected float factor;
        protected float gain;
        /// <summary>
        /// matrix is the transform rebuilt each step, and spinMatrix holds the rotation used to
        /// turn spinRate.
        /// </summary>
        protected Matrix3x3 matrix; protected Matrix3x3 spinMatrix;
        /// <summary>
        /// basis is the untransformed quad sized to the track's cell. bones holds the transformed
        /// copy that is styled and drawn.
        /// </summary>
        protected IEmitterHost source; protected Geometry.Quad basis;
        protected Geometry2.Quad bones;
        protected Texture2 track;
        /// <summary>
        /// The player, matrices and quads are created before Initialize runs, because Initialize
        /// uses all of them.
        /// </summary>
        public Projectile()
        {
            this.timeline = new SequencePlayer();
            this.matrix = new Matrix3x3( true );
            this.spinMatrix = new Matrix3x3( true );
            this.basis = Geometry.Quad.Empty;
            this.bones = new Geometry2.Quad();
            this.Initialize();
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public Vector22 GetPivot()
        {
            return this.pivot;
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetPivot( Vector22 a )
        {
            this.pivot = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public Vector22 GetBaseOrientation()
        {
            return this.baseOrientation;
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetBaseOrientation( Vector22 a )
        {
            this.baseOrientation = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public Vector22 GetSpinRate()
        {
            return this.spinRate;
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetSpinRate( Vector22 a )
        {
            this.spinRate = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetBaseScale()
        {
            return this.baseScale;
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetBaseScale( float a )
        {
            this.baseScale = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetDrag()
        {
            return this.drag;
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetDrag( float a )
        {
            this.drag = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetWeight()
        {
            return this.weight;
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetWeight( float a )
        {
            this.weight = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetBaseSpin()
        {
            return this.baseSpin;
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetBaseSpin( float a )
        {
            this.baseSpin = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public float GetGravity()
        {
            return this.gravity;
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetGravity( float a )
        {
            this.gravity = a;
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public Texture2 GetTrack()
        {
            return this.track;
        }
        /// <summary>
        /// The texture reference is compared rather than its contents, so assigning the same
        /// texture again does not refit the basis.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetTrack( Texture2 a )
        {
            // The quad basis is refit only when the texture actually changes. A null texture
            // restores the default basis.
            bool flag = this.track != a;
            if ( flag )
            {
                this.track = a;
                bool flag2 = this.track != null;
                if ( flag2 )
                {
                    this.basis.Assign( this.track.CellWidth(), this.track.CellHeight() );
                }
                else
                {
                    this.basis = Geometry.Quad.Empty;
                }
            }
        }

        [System.Runtime.CompilerServices.SpecialName ]
        public Vector22 GetCurrentOrientation()
        {
            return this.currentOrientation;
        }
        public IEmitterHost Emitter
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public AnimationTrack GetClip()
        {
            return this.timeline.Track();
        }
        [System.Runtime.CompilerServices.SpecialName ]
        public void SetClip( AnimationTrack a )
        {
            this.timeline.Track( a );
        }
        /// <summary>
        /// Teardown clears the texture, the player state and the quad before Initialize resets
        /// every field and subscribes the handlers again.
        /// </summary>
        public void Restart()
        {
            this.Teardown();
            this.Initialize();
        }
        public void Teardown()
        {
            this.track = null;
            this.timeline.ClearState();
            this.bones.Dispose();
        }
        /// <summary>
        /// Sets all motion values to neutral: zero movement, unit scale and multipliers, and an
        /// identity matrix. It also subscribes the three player events that drive this particle.
        /// </summary>
        public void Initialize()
        {
            this.timeline.Initialize();
            this.timeline.Started += new HostEventHandler( this.OnTimerStarted );
            this.timeline.Stopped += new HostEventHandler( this.OnTimerStopped );
            this.timeline.Changed += new HostEventHandler( this.OnTimerTick );
            this.baseOrientation = Vector22.Zero;
            this.baseScale = 1f;
            this.baseSpin = 0f;
            this.spinRate = Vector22.One;
            this.drag = 0f;
            this.weight = 0f;
            this.gravity = 0f;
            this.currentOrientation = Vector22.Zero;
            this.pivot = Vector22.Zero;
            this.currentScale = 1f;
            this.angle = 0f;
            this.angularVelocity = 0f;
            this.rotationStep = Vector22.One;
            this.acceleration = 0f;
            this.momentum = 0f;
            this.force = 0f;
            this.intensity = Color2.White;
            this.seed = 0u;
            this.bias = 1f;
            this.multiplier = 1f;
            this.factor = 1f;
            this.gain = 1f;
            this.matrix.SetIdentity();
            this.basis = Geometry.Quad.Empty;
            this.bones.ResetVertices();
        }
        /// <summary>
        /// Keyframes that are not ColorTint leave the current multipliers untouched. True is
        /// returned in every case.
        /// </summary>
        public bool ApplySnapshot( Keyframe a )
        {
            ColorTint tint = a as ColorTint;
            if ( tint != null )
            {
                // Each channel is reused as a multiplier in Integrate: red scales size, green
                // scales orientation speed, blue scales momentum and alpha scales the spin force.
                this.bias = tint.Red;
                this.multiplier = tint.Green;
                this.factor = tint.Blue;
                this.gain = tint.Alpha;
                this.intensity = tint.ColorMode;
                this.seed = tint.Index;
            }
            return true;
        }
        /// <summary>
        /// Playing state is read before the player advances. A step in which the timeline stops is
        /// still integrated, while a step in which it starts is not.
        /// </summary>
        public void Advance( float a )
        {
            bool isPlay = this.timeline.IsPlay;
            this.timeline.Advance( a );
            if ( isPlay )
            {
                this.Integrate( a );
            }
        }
        /// <summary>
        /// Advances the particle by a time step a. The weight scaled by the blue multiplier
        /// accelerates the spin: a weight of 2, a factor of 0.5 and a step of 0.1 add 0.1 to
        /// angularVelocity. The spin then turns spinRate into this step's direction of travel.
        /// </summary>
        public void Integrate( float a )
        {
            this.momentum = this.weight * this.factor;
            this.angularVelocity += this.momentum * a;
            // A zero angular velocity uses spinRate as it is and skips building a rotation matrix.
            bool flag = !this.angularVelocity.Equals( 0f );
            if ( flag )
            {
                // The rotation is built from the accumulated angular velocity, not from this
                // step's increment, so spinRate is turned by the total built up so far.
                Matrix3x3.MakeRotation( this.spinMatrix, this.angularVelocity );
                this.rotationStep = ( ( Matrix2 )this.spinMatrix * this.spinRate );
            }
            else
            {
                this.rotationStep = this.spinRate;
            }
            // Orientation moves along the rotated step by acceleration times the keyframe
            // multiplier times the step. With a step vector of (1,0), acceleration 2, multiplier 1
            // and a step of 0.5, it moves by (1,0).
            this.currentOrientation += this.rotationStep * ( this.acceleration * this.multiplier * a );
            // Scale is not accumulated. It is recomputed from the base each step, so a baseScale
            // of 1.5 and a bias of 2 give 3.
            this.currentScale = this.baseScale * this.bias;
            // Gravity scaled by gain acts as an angular speed. A gravity of 2, a gain of 1 and a
            // step of 0.25 add 0.5 to the angle.
            this.force = this.gravity * this.gain;
            this.angle += this.force * a;
            // The transform is rebuilt from identity each step in this order: scale, shift by
            // minus the pivot, rotate, then shift by orientation plus pivot. Keeping the pivot
            // shifts on both sides of the rotation is what makes the sprite turn about the pivot.
            this.matrix.SetIdentity();
            bool flag2 = !this.currentScale.Equals( 1f );
            if ( flag2 )
            {
                this.matrix.Scale( this.currentScale, this.currentScale );
            }
            bool flag3 = this.pivot != Vector22.Zero;
            if ( flag3 )
            {
                this.matrix.Translate( -this.pivot );
            }
            bool flag4 = !this.angle.Equals( 0f );
            if ( flag4 )
            {
                this.matrix.Rotate( this.angle );
            }
            // The final shift is skipped only when both orientation and pivot are zero, because
            // either one alone moves the quad.
            bool flag5 = this.currentOrientation != Vector22.Zero || this.pivot != Vector22.Zero;
            if ( flag5 )
            {
                this.matrix.Translate( this.currentOrientation + this.pivot );
            }
            // The quad is transformed even without a texture, so its vertices track motion before
            // a track is assigned.
            Geometry2.Quad.Transform( this.bones, this.matrix, ref this.basis );
            // Styling reads the emitter host, so Emitter must be set whenever a track is set or
            // this dereferences null.
            bool flag6 = this.track != null;
            if ( flag6 )
            {
                this.bones.SetStyle( this.intensity * this.source.GetWorldTint() );
                this.bones.SetContext( this.track );
                this.bones.SetSecondPointsFromRect( this.track.CellBounds( this.seed ) );
            }
        }
        /// <summary>
        /// Draws the quad produced by the last Integrate. A particle that has never been integrated
        /// keeps the vertices reset in Initialize.
        /// </summary>
        public void Render( ShapeRenderer a )
        {
            // A quad whose vertices coincide would draw nothing, so it is not submitted to the
            // renderer.
            bool flag = !this.bones.AreVerticesSame();
            if ( flag )
            {
                a.DrawItem( this.bones );
            }
        }
        /// <summary>
        /// Both timer event handlers forward to the emitter host only when one is set. Without a
        /// host, start and stop go unreported.
        /// </summary>
        protected void OnTimerStarted( SequencePlayer a )
        {
            bool flag = this.source != null;
            if ( flag )
            {
                this.source.HandleParticleEvent( this, EmitterEvent.Started );
            }
        }
        protected void OnTimerStopped( SequencePlayer a )
        {
            bool flag = this.source != null;
            if ( flag )
            {
                this.source.HandleParticleEvent( this, EmitterEvent.Stopped );
            }
        }
        /// <summary>
        /// Each change of the player applies its current keyframe, so the multipliers used by
        /// Integrate come from the most recent key.
        /// </summary>
        protected void OnTimerTick( SequencePlayer a )
        {
            this.ApplySnapshot( a.CurrentKey() );
        }
        /// <summary>
        /// Starts a new run from the base values. acceleration takes the drag value,
        /// angularVelocity restarts at zero, and the timeline plays forward. The momentum and force
        /// set here are overwritten on the next Integrate.
        /// </summary>
        public void Reset()
        {
            this.currentOrientation = this.baseOrientation;
            this.currentScale = this.baseScale;
            this.angle = this.baseSpin;
            this.rotationStep = this.spinRate;
            this.acceleration = this.drag;
            this.angularVelocity = 0f;
            this.momentum = this.weight;
            this.force = this.gravity;
            this.timeline.PlayForward();
        }
    }
}
