// Stand-in for Unity's Rect (UnityEngine), written for this game's build; not Unity's code.
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D rectangle from (x, y) with the given width and height. In GUI space y grows downwards,
    /// so yMin is the top edge there.
    /// </summary>
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float left, float top, float width, float height)
        {
            x = left;
            y = top;
            this.width = width;
            this.height = height;
        }

        public Rect(Rect source)
        {
            x = source.x;
            y = source.y;
            width = source.width;
            height = source.height;
        }

        [XmlIgnore]
        public float xMin
        {
            get { return x; }
        }

        [XmlIgnore]
        public float yMin
        {
            get { return y; }
        }

        [XmlIgnore]
        public float xMax
        {
            get { return x + width; }
        }

        [XmlIgnore]
        public float yMax
        {
            get { return y + height; }
        }

        /// <summary>The middle point.</summary>
        [XmlIgnore]
        public Vector2 center
        {
            get { return new Vector2(x + width / 2f, y + height / 2f); }
        }

        /// <summary>True when the point's x and y are inside: min edges included, max edges not.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        /// <summary>Uses the point's x and y only.</summary>
        public bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
        }

        public static bool operator !=(Rect lhs, Rect rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            if (!(other is Rect))
            {
                return false;
            }
            Rect r = (Rect)other;
            return x.Equals(r.x) && y.Equals(r.y) && width.Equals(r.width) && height.Equals(r.height);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            return string.Format(ci, "(x:{0}, y:{1}, width:{2}, height:{3})",
                x.ToString("F2", ci), y.ToString("F2", ci), width.ToString("F2", ci), height.ToString("F2", ci));
        }
    }
}
