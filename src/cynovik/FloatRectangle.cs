/*
 * Holds a rectangle in floats as its top-left corner plus width and height, copied from a layout
 * Rectangle or set from four values, with the right and bottom edges and the centres found by
 * adding the size to the corner. Side moves change the corner and the size together, while union,
 * inset and offset return new rectangles and leave this one unchanged. Equality compares all four
 * fields exactly.
 */
using System;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik {

public struct FloatRectangle {
	public float Left,Top,Width,Height;
	
	public FloatRectangle(Rectangle r) {
		this.Left = r.Left;
		this.Top = r.Top;
		this.Width = r.Width;
		this.Height = r.Height;
	}
		
	public  FloatRectangle(float Left_,float Top_,float Width_,float Height_) {
		this.Left = Left_;
		this.Top = Top_;
		this.Width = Width_;
		this.Height = Height_;
	}

	public  FloatRectangle(FloatRectangle other) {
		this.Left = other.Left;
		this.Top = other.Top;
		this.Width = other.Width;
		this.Height = other.Height;
	}
	
	public void assign(float Left_,float Top_,float Width_,float Height_) {
		this.Left = Left_;
		this.Top = Top_;
		this.Width = Width_;
		this.Height = Height_;
	}
	
	public void assign(Rectangle other) {
		this.Left = other.Left;
		this.Top = other.Top;
		this.Width = other.Width;
		this.Height = other.Height;
	}
	
	public float Right() {
		return(Left + Width);
	}
	
	public float Bottom() {
		return(Top + Height);
	}
	
	public float CenterX() {
		return (Left + (Width/2));
	}
	
	public float CenterY() {
		return (Top + (Height/2));
	}
	
	public float MinX() {
		return(Left);
	}
	
	public float MaxX() {
		return(Right());
	}
	
	public float MinY() {
		return(Top);
	}
	
	public float MaxY() {
		return(Bottom());
	}
	
	/// <summary>
	/// Left and Width shift by the same amount so the right edge stays fixed: Left 10, Width 20,
	/// amount 5 gives Left 15, Width 15, Right still 30.
	/// </summary>
	public void MoveLeftSide(int amount) {
		Left += amount;
		Width -= amount;
	}
	
	public void MoveRightSide(int amount) {
		Width += amount;
	}
	
	public void MoveTopSide(int amount) {
		Top += amount;
		Height -= amount;
	}
	
	public void MoveBottomSide(int amount) {
		Height += amount;
	}
	
	/// <summary>
	/// The point is made relative to the corner; left and top edges count as inside and right and
	/// bottom do not, so width 10 at Left 0 holds x 0 but not x 10.
	/// </summary>
	public bool ContainsPoint(float x,float y) {
		x -= Left;
		y -= Top;
		
		return( (x >= 0f) && (x < Width) && (y >= 0f) && (y < Height) );
	}
	
	/// <summary>
	/// Returns the smallest rectangle covering both, e.g. (0,0,10,10) with (5,5,10,10) gives
	/// (0,0,15,15).
	/// </summary>
	public FloatRectangle GetUnion(FloatRectangle other) {
		float left,right,top,bottom;
		left = Math.Min(Left,other.Left);
		right = Math.Max(Right(),other.Right());
		top = Math.Min(Top,other.Top);
		bottom = Math.Max(Bottom(),other.Bottom());

		return( new FloatRectangle(left,top,right-left,bottom-top) );
	}	
	
	/// <summary>
	/// Each side moves inward by inset, so each size drops by twice it; width goes negative once
	/// inset exceeds half of it.
	/// </summary>
	public FloatRectangle GetInset(float inset) {
		return( new FloatRectangle(Left+inset,Top+inset,Width-(inset*2),Height-(inset*2)) );
	}

	public FloatRectangle GetOffset(float x,float y) {
		return( new FloatRectangle(Left+x,Top+y,Width,Height) );
	}
	
	public static bool operator ==(FloatRectangle other,FloatRectangle one) {
		return( (one.Left == other.Left) && (one.Top == other.Top) && (one.Width == other.Width) && (one.Height == other.Height) );
	}
	
	public static bool operator !=(FloatRectangle other,FloatRectangle one) {
		return( (one.Left != other.Left) || (one.Top != other.Top) || (one.Width != other.Width) || (one.Height != other.Height) );
	}
	
	public override bool Equals(System.Object b) {
		return (b is FloatRectangle) && (this == (FloatRectangle) b);
	}
	
	public override int GetHashCode() {
		return(base.GetHashCode());
	}
}

}
