/*
 * Animates one target value per object between a start value and an end value. The target lives in
 * a MyHolder, so several animation values and the owning code can read and write the same slot.
 * Each value object is built with its end value in v1. Begin snapshots the holder's current
 * content into v0, and Apply(f) writes a blend of v0 and v1 back into the holder, where f is an
 * already-shaped progress factor. Int, float, rectangle, colour, vector and quaternion values
 * blend continuously; bool, image, font, string and alignment values jump from v0 to v1 once f
 * reaches 1.
 */
using Rectangle = cynovik.layout.Rectangle;
namespace cynovik.scene2d {
    /// <summary>
    /// Contract for one animated property: Begin must run before the first Apply so that v0 holds
    /// the holder's start value rather than the end value given at construction.
    /// </summary>
    public abstract class AbstractKeyframeValue {
        public abstract void Apply(float f);
        
        public abstract void Begin();

    }
    
    // temporary solution that makes it possible to control gameobjects separately from widgets
    public class MyHolder<T> {
        /// <summary>
        /// Shared mutable slot; every keyframe value built on this holder reads and writes this
        /// field, so a change made by one is seen by all.
        /// </summary>
        public T target;
        public MyHolder(T target_){
            target = target_;
        }
    }

    public class KeyframeValueInt : AbstractKeyframeValue {
        private MyHolder<int> holder;
        private int v0;
        private int v1;
        
        /// <summary>
        /// Both endpoints start as the end value, so an Apply before Begin writes that value for
        /// any f.
        /// </summary>
        public KeyframeValueInt(MyHolder<int> holder_, int value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0 = holder.target;
        }
        
        public override void Apply(float f) {
            // The scaled delta is truncated toward zero by the cast, e.g. v0=10, v1=20, f=0.25
            // gives 10+(int)2.5=12, and v0=20, v1=10, f=0.25 gives 20+(int)(-2.5)=18.
            holder.target = v0 + (int)(f * (v1-v0));
        }
    }
    
    public class KeyframeValueBool : AbstractKeyframeValue {
        private MyHolder<bool> holder;
        private bool v0;
        private bool v1;
        
        public KeyframeValueBool(MyHolder<bool> holder_, bool value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0 = holder.target;
        }
        
        /// <summary>
        /// Step behaviour: f=0.99 keeps v0, and any f of 1 or more, including overshoot from the
        /// interpolation function, selects v1.
        /// </summary>
        public override void Apply(float f) {
            if (f >= 1f) {
                    holder.target = v1;
                    return;
                }
                holder.target = v0;
        }
    }
    
    public class KeyframeValueFloat : AbstractKeyframeValue {
        private MyHolder<double> holder;
        private float v0;
        private float v1;
        
        public KeyframeValueFloat(MyHolder<double> holder_, float value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            // The holder stores a double while the endpoints are float, so the start value is
            // narrowed here and the blended float is widened again on write.
            v0 = (float) holder.target;
        }
        
        public override void Apply(float f) {
            holder.target = v0 + f * (v1-v0);
        }
    }
    
    public class KeyframeValueRectangle : AbstractKeyframeValue {
        private MyHolder<Rectangle> holder;
        private Rectangle v0;
        private Rectangle v1;
        
        public KeyframeValueRectangle(MyHolder<Rectangle> holder_, Rectangle value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0.assign(holder.target);
        }
        
        /// <summary>
        /// Linear blend truncated to int, e.g. a=0, b=100, f=0.333 gives (int)33.3=33.
        /// </summary>
        private int mix(int a, int b, float f) {
            return (int)(a + (b-a)*f);
        }
        
        public override void Apply(float f) {
            // All four fields are written from the same f, so the rectangle's position and size
            // move together.
            holder.target.Left = mix(v0.Left, v1.Left, f);
            holder.target.Top = mix(v0.Top, v1.Top, f);
            holder.target.Width = mix(v0.Width, v1.Width, f);
            holder.target.Height = mix(v0.Height, v1.Height, f);
        }
    }
    
    public class KeyframeValueColor : AbstractKeyframeValue {
        private MyHolder<Color> holder;
        private Color v0;
        private Color v1;
        
        public KeyframeValueColor(MyHolder<Color> holder_, Color value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0.assign(holder.target);
        }
        
        public override void Apply(float f) {
            // The blended colour is copied into the existing target object with assign instead of
            // storing a new object in holder.target.
            holder.target.assign(Color.Interpolate(v0, v1, f));
        }
    }
    
    public class KeyframeValueVector3 : AbstractKeyframeValue {
        private MyHolder<Vectormath.Aos.Vector3> holder;
        private Vectormath.Aos.Vector3 v0;
        private Vectormath.Aos.Vector3 v1;
        
        public KeyframeValueVector3(MyHolder<Vectormath.Aos.Vector3> holder_, Vectormath.Aos.Vector3 value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0 = holder.target;
        }
        
        public override void Apply(float f) {
            // Argument order is progress first, then start and end.
            holder.target = Vectormath.Aos.Vector3.lerp(f, v0, v1);
        }

    }
    
    public class KeyframeValueQuat : AbstractKeyframeValue {
        private MyHolder<Vectormath.Aos.Quat> holder;
        private Vectormath.Aos.Quat v0;
        private Vectormath.Aos.Quat v1;
        
        public KeyframeValueQuat(MyHolder<Vectormath.Aos.Quat> holder_, Vectormath.Aos.Quat value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
			// The start rotation is taken component by component from the holder's current
			// quaternion.
			this.v0.mX = holder.target.mX;
			this.v0.mY = holder.target.mY;
			this.v0.mZ = holder.target.mZ;
			this.v0.mW = holder.target.mW;

        }
        
        public override void Apply(float f) {

			// Spherical interpolation from v0 to v1 with progress f.
			holder.target= Vectormath.Aos.Quat.slerp(f, v0, v1);
        }

    }
    
    public class KeyframeValueTextureImage : AbstractKeyframeValue {
        private MyHolder<TextureImage> holder;
        private TextureImage v0;
        private TextureImage v1;
        
        public KeyframeValueTextureImage(MyHolder<TextureImage> holder_, TextureImage value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0 = holder.target;
        }
        
        public override void Apply(float f) {
            // Same step rule as KeyframeValueBool: the image switches only once f is at least 1.
            if (f >= 1f) {
                holder.target = v1;
                return;
            }
            holder.target = v0;
        }
    }
    
    public class KeyframeValueIFont : AbstractKeyframeValue {
        private MyHolder<IFont> holder;
        private IFont v0;
        private IFont v1;
        
        public KeyframeValueIFont(MyHolder<IFont> holder_, IFont value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0 = holder.target;
        }
        
        public override void Apply(float f) {
            if (f >= 1f) {
                holder.target = v1;
                return;
            }
            holder.target = v0;
        }
    }
    
    public class KeyframeValueString : AbstractKeyframeValue {
        private MyHolder<string> holder;
        private string v0;
        private string v1;
        
        public KeyframeValueString(MyHolder<string> holder_, string value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0 = holder.target;
        }
        
        public override void Apply(float f) {
            // Strings are swapped whole at f >= 1, not blended character by character.
            if (f >= 1f) {
                holder.target = v1;
                return;
            }
            holder.target = v0;
        }
    }
    
    public class KeyframeValueTextAlignment : AbstractKeyframeValue {
        private MyHolder<TextAlignment> holder;
        private TextAlignment v0;
        private TextAlignment v1;
        
        public KeyframeValueTextAlignment(MyHolder<TextAlignment> holder_, TextAlignment value_) {
            holder = holder_;
            v0 = value_;
            v1 = value_;
        }
        
        public override void Begin() {
            v0 = holder.target;
        }
        
        public override void Apply(float f) {
            if (f >= 1f) {
                holder.target = v1;
                return;
            }
            holder.target = v0;
        }

    }
}
