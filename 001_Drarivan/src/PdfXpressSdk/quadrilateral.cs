using System.Drawing;

namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// This class has four PointF's which makes up a quadrilateral.
	/// </summary>
	public class Quadrilateral
	{
		/// <summary>
		/// PointF is a struct, so each field holds its own copy of the point. The internal
		/// constructor can set X and Y on these fields directly.
		/// </summary>
		private PointF tl = new PointF(0,0);
		private PointF tr = new PointF(0,0);
		private PointF bl = new PointF(0,0);
		private PointF br = new PointF(0,0);

		/// <summary>
		/// Constructor for building an empty Quadrilateral
		/// </summary>
		public Quadrilateral()
		{
			tl = new PointF(0, 0);
			tr = new PointF(0, 0);
			bl = new PointF(0, 0);
			br = new PointF(0, 0);
		}

		/// <summary>
		/// Constructor for building a Quadrilateral from a
		/// passed in InternalQuadrilateral.  This constructor
		/// is for internal purposes only (i.e. not meant to be
		/// exposed publicly).
		/// </summary>
		/// <param name="internalQuad">The InternalQuadrilateral to build from</param>
		internal Quadrilateral(InternalQuadrilateral internalQuad)
		{
			// Each H/V pair maps to the X/Y of one corner. Callers cannot write TopLeft.X = 1
			// through the property, because the getter returns a copy; they must assign a whole
			// new PointF.
			tl.X = internalQuad.TopLeftH;
			tl.Y = internalQuad.TopLeftV;
			tr.X = internalQuad.TopRightH;
			tr.Y = internalQuad.TopRightV;
			bl.X = internalQuad.BottomLeftH;
			bl.Y = internalQuad.BottomLeftV;
			br.X = internalQuad.BottomRightH;
			br.Y = internalQuad.BottomRightV;
		}

		/// <summary>
		/// The TopLeft PointF of the Quadrilateral
		/// </summary>
		public PointF TopLeft
		{
			get
			{
				return tl;
			}
			set
			{
				tl = value;
			}
		}
		
		/// <summary>
		/// The TopRight PointF of the Quadrilateral
		/// </summary>
		public PointF TopRight
		{
			get
			{
				return tr;
			}
			set
			{
				tr = value;
			}
		}

		/// <summary>
		/// The BottomLeft PointF of the Quadrilateral
		/// </summary>
		public PointF BottomLeft
		{
			get
			{
				return bl;
			}
			set
			{
				bl = value;
			}
		}

		/// <summary>
		/// The BottomRight PointF of the Quadrilateral
		/// </summary>
		public PointF BottomRight
		{
			get
			{
				return br;
			}
			set
			{
				br = value;
			}
		}
	}
}
