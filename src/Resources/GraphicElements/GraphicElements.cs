/*
 * Small vector icons: each subclass passes path markup to the base, which parses it into one
 * filled Path scaled uniformly into a 14 by 14 box. The Color setter turns the hex text into the
 * fill brush through GraphicsHelper.HexToBrush.
 */
using ElbeVex.Helper;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ElbeVex.Resources.GraphicElements
{
    /// <summary>
    /// A plain placeholder shape filled with the colour given as text ("#rrggbb").
    /// </summary>
    public class GraphicElement : UserControl
    {
        private readonly Path path = new Path { Stretch = Stretch.Uniform, Width = 14, Height = 14 };
        private string color;

        protected GraphicElement(string geometry)
        {
            // Geometry.Parse reads WPF path markup, so malformed markup throws here, inside the
            // subclass's constructor.
            path.Data = Geometry.Parse(geometry);
            Content = path;
            // Going through the property rather than the field applies the default fill at once,
            // so an icon shows even if Color is never set.
            Color = "#292927";
        }

        public string Color
        {
            get { return color; }
            set
            {
                color = value;
                path.Fill = GraphicsHelper.HexToBrush(value);
            }
        }
    }

    public class Arrow_Left : GraphicElement
    {
        public Arrow_Left() : base("M 10,0 L 0,5 L 10,10 Z") { }
    }

    public class Refresh : GraphicElement
    {
        /// <summary>
        /// Points outside 0..10, such as y = -2, do no harm, because Stretch.Uniform scales the
        /// geometry's own bounds into the box.
        /// </summary>
        public Refresh() : base("M 5,0 A 5,5 0 1 0 10,5 L 8,5 A 3,3 0 1 1 5,2 L 5,4 L 8,1 L 5,-2 Z") { }
    }

    public class Close : GraphicElement
    {
        public Close() : base("M 0,1 L 1,0 L 5,4 L 9,0 L 10,1 L 6,5 L 10,9 L 9,10 L 5,6 L 1,10 L 0,9 L 4,5 Z") { }
    }

    public class Bookmark : GraphicElement
    {
        public Bookmark() : base("M 0,0 L 8,0 L 8,10 L 4,7 L 0,10 Z") { }
    }
}
