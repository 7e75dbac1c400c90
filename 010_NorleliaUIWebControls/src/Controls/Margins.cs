/*
 * Holds a mutable four-sided margin in which -1 on a side means unset. Value equality, the default
 * check and the display text all rely on ToString.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;

	#endregion

	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	#pragma warning disable 660, 661 // CA2218, CA2218 - нет переопределения методов == и !=
	public class Margins : IEquatable<Margins>
	{
	#region Constructors: Public
		
		/// <summary>
		/// The parameters follow the order top, right, bottom, left, which is also the order
		/// ToString uses.
		/// </summary>
		public Margins(int top, int right, int bottom, int left)
		{
			_top = top;
			_left = left;
			_right = right;
			_bottom = bottom;
		}

	#endregion

	#region Properties: Public
		
		[DefaultValue(-1)]
		[NotifyParentProperty(true)]
		public int Top
		{
			get
			{
				return _top;
			}
			set
			{
				_top = value;
			}
		}

		[DefaultValue(-1)]
		[NotifyParentProperty(true)]
		public int Left
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
			}
		}

		[DefaultValue(-1)]
		[NotifyParentProperty(true)]
		public int Right
		{
			get
			{
				return _right;
			}
			set
			{
				_right = value;
			}
		}

		[DefaultValue(-1)]
		[NotifyParentProperty(true)]
		public int Bottom
		{
			get
			{
				return _bottom;
			}
			set
			{
				_bottom = value;
			}
		}

		[Browsable(false)]
		[Description("Does this object currently represent it's default state.")]
		public virtual bool IsDefault
		{
			get
			{
				// True only when all four sides are -1, the values Clear sets.
				return ToString().Equals("-1 -1 -1 -1");
			}
		}
	
	#endregion

	#region Methods: Public
		
		public override string ToString()
		{
			// For new Margins(1, 2, 3, 4) this gives "1 2 3 4".
			return String.Format("{0} {1} {2} {3}", Top, Right, Bottom, Left);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Margins))
			{
				return false;
			}
			return Equals((Margins) obj);
		}

		public override int GetHashCode()
		{
			// Folds in the sides in the order Bottom, Left, Right, Top, multiplying by 29 each
			// time. All -1 gives -30, then -871, then -25260. Overflow wraps in the default
			// unchecked context.
			int result = Convert.ToInt32(Bottom);
			result = 29 * result + Convert.ToInt32(Left);
			result = 29 * result + Convert.ToInt32(Right);
			result = 29 * result + Convert.ToInt32(Top);
			return result;
		}

		public virtual bool Equals(Margins other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			// Equal string forms mean all four sides match, so this agrees with GetHashCode.
			return ToString().Equals(other.ToString());
		}

		public virtual void Clear()
		{
			Top = -1;
			Right = -1;
			Bottom = -1;
			Left = -1;
		}

	#endregion

	#region Fields: Private
		
		private int _top;
		private int _left;
		private int _right;
		private int _bottom;

	#endregion
	}
	#pragma warning restore 660, 661
}
