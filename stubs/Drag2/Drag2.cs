// Stand-in for the vendor's Drag2 routing canvas: blocks that the mouse drags, lines drawn from a
// source block's connector to a destination block's connector, a line selected by a click and
// deleted with the Delete key. The host draws the lines it keeps (LineCom) and is told of the
// user's lines and deletions by events.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LineLib;

namespace LineLib
{
    public enum ComType
    {
        West,
        East,
        North,
        South
    }
}

namespace Drag2
{
    public partial class MainWindow : UserControl
    {
        public class MyRoutedEventArge : RoutedEventArgs
        {
        }

        public delegate void FactoryDelegate(out Control control, int type);
        public delegate void ReadControlDelegate(Control ctl, out string TypeControl, out int MaxCom,
            out int ControlType, out ComType[] comType, out int Id);
        public delegate void ButtonUpHandler(object sender, MyRoutedEventArge e, int StartType, int StartId, int StartCom, int EndType, int EndId, int EndCom);
        public delegate void KeyDownHandler(object sender, KeyEventArgs e, int StartType, int StartId, int StartCom, int EndType, int EndId, int EndCom);
        public delegate void ControlMoveHandler(double left, double top, int Id);

        /// <summary>
        /// Raised when a line is drawn from a source connector to a destination connector.
        /// </summary>
        public event ButtonUpHandler MyButtonUp;
        /// <summary>
        /// Raised when Delete is pressed while a line is selected.
        /// </summary>
        public event KeyDownHandler MyKeyDown;
        /// <summary>
        /// Raised while a block is dragged, with its new place and its canvas index.
        /// </summary>
        public event ControlMoveHandler ControlMove;

        public FactoryDelegate fdo;
        public Canvas canvasx = new Canvas { Background = Brushes.White, Focusable = true };

        private class Link
        {
            public int start, startCom, end, endCom;
            public Line line;
        }

        private ReadControlDelegate reader;
        private readonly List<Control> blocks = new List<Control>();
        private readonly List<bool> isDest = new List<bool>();
        private readonly List<Link> links = new List<Link>();
        private Link selected;
        private int moving = -1, lineFrom = -1, lineFromCom;
        private Point grab;
        private Line rubber;

        public MainWindow()
        {
            Content = canvasx;
            canvasx.PreviewMouseLeftButtonDown += canvas_Down;
            canvasx.PreviewMouseMove += canvas_Move;
            canvasx.PreviewMouseLeftButtonUp += canvas_Up;
            PreviewKeyDown += UserControl_PreviewKeyDown_1;
            // After each layout pass the lines follow their connectors: those drawn before the blocks were
            // laid out, and those of a dragged block.
            canvasx.LayoutUpdated += (s, e) => links.ForEach(place);
        }

        public void setEvent2(ReadControlDelegate read)
        {
            reader = read;
        }

        /// <summary>
        /// Places a block; its Tag becomes its number among the blocks of its kind (sources or
        /// destinations).
        /// </summary>
        public void addControl(Control control, double left, double top, bool isDestination = false)
        {
            control.Tag = isDest.FindAll(d => d == isDestination).Count;
            blocks.Add(control);
            isDest.Add(isDestination);
            Canvas.SetLeft(control, left);
            Canvas.SetTop(control, top);
            canvasx.Children.Add(control);
        }

        public void setName(int index, string name)
        {
            if (index < 0 || index >= blocks.Count) return;
            var prop = blocks[index].GetType().GetProperty("Text");
            if (prop != null) prop.SetValue(blocks[index], name, null);
        }

        public void clearLine()
        {
            foreach (Link l in links) canvasx.Children.Remove(l.line);
            links.Clear();
            selected = null;
        }

        /// <summary>
        /// Draws a line from connector startCom of block startIndex to connector endCom of block
        /// endIndex (canvas indices).
        /// </summary>
        public void LineCom(int endIndex, int startIndex, int startCom, int endCom)
        {
            if (startIndex >= blocks.Count || endIndex >= blocks.Count) return;
            Link l = new Link { start = startIndex, startCom = startCom, end = endIndex, endCom = endCom };
            l.line = new Line { Stroke = Brushes.SteelBlue, StrokeThickness = 3 };
            l.line.MouseLeftButtonDown += (s, e) => { select(l); e.Handled = true; };
            place(l);
            links.Add(l);
            canvasx.Children.Add(l.line);
        }

        public void UserControl_PreviewKeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete || selected == null) return;
            Link l = selected;
            MyKeyDown?.Invoke(this, e, kind(l.start), idOf(l.start), l.startCom, kind(l.end), idOf(l.end), l.endCom);
            e.Handled = true;
        }

        private void select(Link l)
        {
            foreach (Link o in links) o.line.Stroke = Brushes.SteelBlue;
            selected = l;
            l.line.Stroke = Brushes.OrangeRed;
            canvasx.Focus();
        }

        private int kind(int index)
        {
            if (reader == null) return isDest[index] ? 1 : 0;
            reader(blocks[index], out string t, out int max, out int type, out ComType[] coms, out int id);
            return type;
        }

        private int idOf(int index)
        {
            return Convert.ToInt32(blocks[index].Tag);
        }

        private Point comPoint(int index, int com)
        {
            Control b = blocks[index];
            FrameworkElement r = b.FindName("com" + com.ToString("00")) as FrameworkElement;
            if (r == null || !canvasx.IsAncestorOf(r))
                return new Point(Canvas.GetLeft(b) + b.ActualWidth / 2, Canvas.GetTop(b) + b.ActualHeight / 2);
            return r.TranslatePoint(new Point(r.ActualWidth / 2, r.ActualHeight / 2), canvasx);
        }

        private void place(Link l)
        {
            Point a = comPoint(l.start, l.startCom), b = comPoint(l.end, l.endCom);
            l.line.X1 = a.X; l.line.Y1 = a.Y; l.line.X2 = b.X; l.line.Y2 = b.Y;
        }

        /// <summary>
        /// The block under the element, and the number of the connector (comNN) it is, or -1.
        /// </summary>
        private int hit(DependencyObject d, out int com)
        {
            com = -1;
            for (; d != null; d = VisualTreeHelper.GetParent(d))
            {
                FrameworkElement fe = d as FrameworkElement;
                if (com < 0 && fe is Rectangle && fe.Name.StartsWith("com") && int.TryParse(fe.Name.Substring(3), out int n))
                    com = n;
                int i = blocks.IndexOf(d as Control);
                if (i >= 0) return i;
            }
            return -1;
        }

        private void canvas_Down(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Line) return;
            int i = hit(e.OriginalSource as DependencyObject, out int com);
            if (i < 0) return;
            if (com >= 0 && !isDest[i])
            {
                lineFrom = i;
                lineFromCom = com;
                Point p = comPoint(i, com);
                rubber = new Line { X1 = p.X, Y1 = p.Y, X2 = p.X, Y2 = p.Y, Stroke = Brushes.Gray, StrokeThickness = 2, IsHitTestVisible = false };
                canvasx.Children.Add(rubber);
            }
            else
            {
                moving = i;
                grab = e.GetPosition(blocks[i]);
            }
            canvasx.CaptureMouse();
            e.Handled = true;
        }

        private void canvas_Move(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(canvasx);
            if (rubber != null)
            {
                rubber.X2 = p.X;
                rubber.Y2 = p.Y;
            }
            else if (moving >= 0)
            {
                double left = p.X - grab.X, top = p.Y - grab.Y;
                Canvas.SetLeft(blocks[moving], left);
                Canvas.SetTop(blocks[moving], top);
                ControlMove?.Invoke(left, top, moving);
            }
        }

        private void canvas_Up(object sender, MouseButtonEventArgs e)
        {
            canvasx.ReleaseMouseCapture();
            if (rubber != null)
            {
                canvasx.Children.Remove(rubber);
                rubber = null;
                DependencyObject under = canvasx.InputHitTest(e.GetPosition(canvasx)) as DependencyObject;
                int i = hit(under, out int com);
                if (i >= 0 && com >= 0 && isDest[i])
                    MyButtonUp?.Invoke(this, new MyRoutedEventArge(), kind(lineFrom), idOf(lineFrom), lineFromCom, kind(i), idOf(i), com);
            }
            moving = -1;
            lineFrom = -1;
        }
    }
}
