// Stand-in for Syncfusion.Maui.Core.Internals' listener extensions: hooks gesture, touch and keyboard listeners to a view through MAUI's recognizers.
using System.Runtime.CompilerServices;
using Microsoft.Maui.Dispatching;

namespace Syncfusion.Maui.Core.Internals
{
    public static partial class GestureExtensions
    {
        private static readonly TimeSpan LongPressDelay = TimeSpan.FromMilliseconds(500);

        /// <summary>MAUI raises no key events on views; the listeners are kept here for whoever delivers keys.</summary>
        private static readonly ConditionalWeakTable<View, List<IKeyboardListener>> KeyboardListeners = new ConditionalWeakTable<View, List<IKeyboardListener>>();

        public static void AddGestureListener(this View view, IGestureListener listener)
        {
            if (listener is ITapGestureListener tap)
            {
                AddTap(view, 1, ButtonsMask.Primary, point => tap.OnTap(new TapEventArgs(point)));
            }

            if (listener is IDoubleTapGestureListener doubleTap)
            {
                AddTap(view, 2, ButtonsMask.Primary, point => doubleTap.OnDoubleTap(new TapEventArgs(point)));
            }

            if (listener is IRightTapGestureListener rightTap)
            {
                AddTap(view, 1, ButtonsMask.Secondary, point => rightTap.OnRightTap(new RightTapEventArgs(point)));
            }

            if (listener is ILongPressGestureListener longPress)
            {
                // A press held LongPressDelay without release or exit is a long press.
                IDispatcherTimer timer = null;
                var point = Point.Zero;
                var pointer = new PointerGestureRecognizer();
                pointer.PointerPressed += (s, e) =>
                {
                    point = e.GetPosition(view) ?? Point.Zero;
                    timer ??= Dispatcher.GetForCurrentThread()?.CreateTimer();
                    if (timer != null)
                    {
                        timer.Interval = LongPressDelay;
                        timer.IsRepeating = false;
                        timer.Tick += OnTick;
                        timer.Start();
                    }
                };
                pointer.PointerReleased += (s, e) => Stop();
                pointer.PointerExited += (s, e) => Stop();
                view.GestureRecognizers.Add(pointer);

                void OnTick(object sender, EventArgs e)
                {
                    Stop();
                    longPress.OnLongPress(new LongPressEventArgs(point));
                }

                void Stop()
                {
                    if (timer != null)
                    {
                        timer.Stop();
                        timer.Tick -= OnTick;
                    }
                }
            }
        }

        /// <summary>
        /// Each recognizer event is forwarded as it arrives, so this stub never sends
        /// PointerActions.Cancelled; the library also sends it when the platform cancels a touch.
        /// </summary>
        public static void AddTouchListener(this View view, ITouchListener listener)
        {
            var pointer = new PointerGestureRecognizer();
            pointer.PointerEntered += (s, e) => Send(PointerActions.Entered, e);
            pointer.PointerExited += (s, e) => Send(PointerActions.Exited, e);
            pointer.PointerPressed += (s, e) => Send(PointerActions.Pressed, e);
            pointer.PointerMoved += (s, e) => Send(PointerActions.Moved, e);
            pointer.PointerReleased += (s, e) => Send(PointerActions.Released, e);
            view.GestureRecognizers.Add(pointer);

            // A desktop pointer is a mouse.
            void Send(PointerActions action, Microsoft.Maui.Controls.PointerEventArgs e)
                => listener.OnTouch(new PointerEventArgs(action, e.GetPosition(view) ?? Point.Zero, PointerDeviceType.Mouse));
        }

        public static void AddKeyboardListener(this View view, IKeyboardListener listener)
            => KeyboardListeners.GetOrCreateValue(view).Add(listener);

        /// <summary>Turns a point of the view into a point of the window (there is no platform view to ask here).</summary>
        public static Point GetRawPoints(this View view, Point point, object platformView)
        {
            for (Element element = view; element is VisualElement visual; element = element.Parent)
            {
                point = new Point(point.X + visual.X, point.Y + visual.Y);
            }

            return point;
        }

        private static void AddTap(View view, int taps, ButtonsMask buttons, Action<Point> onTap)
        {
            var recognizer = new TapGestureRecognizer { NumberOfTapsRequired = taps, Buttons = buttons };
            recognizer.Tapped += (s, e) => onTap(e.GetPosition(view) ?? Point.Zero);
            view.GestureRecognizers.Add(recognizer);
        }
    }
}
