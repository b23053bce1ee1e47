/*
 * Draws a circular progress ring with a percentage label below it, on a GraphicsView that serves
 * as its own drawable. Every bindable property change goes through Redraw, which sets the view's
 * height to fit the ring and the label band and then invalidates the view, so Draw runs again with
 * the current values. Draw paints a full background circle, draws an arc over it for the completed
 * part, and then writes the clamped percentage underneath.
 */
namespace WelvoRix.Controls;

/// <summary>
/// Connection progress ring: the part done (0-100 %) in ProgressColor over the rest in ProgressLeftColor,
/// with the percentage.
/// </summary>
public class BLE_Progress : GraphicsView, IDrawable
{
    /// <summary>
    /// All six properties share the Redraw callback, so any change, even a colour change, resets
    /// the height and repaints the control.
    /// </summary>
    public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(int), typeof(BLE_Progress), 0, propertyChanged: Redraw);
    public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(BLE_Progress), Colors.Blue, propertyChanged: Redraw);
    public static readonly BindableProperty ProgressLeftColorProperty = BindableProperty.Create(nameof(ProgressLeftColor), typeof(Color), typeof(BLE_Progress), Colors.LightGray, propertyChanged: Redraw);
    public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(double), typeof(BLE_Progress), 100.0, propertyChanged: Redraw);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BLE_Progress), Colors.Black, propertyChanged: Redraw);
    public static readonly BindableProperty ThicknessProperty = BindableProperty.Create(nameof(Thickness), typeof(double), typeof(BLE_Progress), 5.0, propertyChanged: Redraw);

    public BLE_Progress()
    {
        // The control draws itself; without this assignment Draw would never be called.
        Drawable = this;
    }

    public int Progress
    {
        get { return (int)GetValue(ProgressProperty); }
        set { SetValue(ProgressProperty, value); }
    }

    public Color ProgressColor
    {
        get { return (Color)GetValue(ProgressColorProperty); }
        set { SetValue(ProgressColorProperty, value); }
    }

    public Color ProgressLeftColor
    {
        get { return (Color)GetValue(ProgressLeftColorProperty); }
        set { SetValue(ProgressLeftColorProperty, value); }
    }

    public double Size
    {
        get { return (double)GetValue(SizeProperty); }
        set { SetValue(SizeProperty, value); }
    }

    public Color TextColor
    {
        get { return (Color)GetValue(TextColorProperty); }
        set { SetValue(TextColorProperty, value); }
    }

    public double Thickness
    {
        get { return (double)GetValue(ThicknessProperty); }
        set { SetValue(ThicknessProperty, value); }
    }

    private static void Redraw(BindableObject bindable, object oldValue, object newValue)
    {
        var ring = (BLE_Progress)bindable;
        // The height is Size plus a quarter of Size for the text band below the ring; for example,
        // a Size of 100 gives a height of 125.
        ring.HeightRequest = ring.Size + ring.Size / 4;
        ring.Invalidate();
    }

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        float thickness = (float)Thickness;
        // A stroke straddles its path, so the diameter is reduced by one thickness and the ring
        // starts half a thickness down; for example, Size 100 with Thickness 5 gives a 95-wide
        // circle starting at y 2.5.
        float diameter = (float)Size - thickness;
        // This centres the ring horizontally within the view's actual width, which can be wider
        // than Size.
        float x = (dirtyRect.Width - diameter) / 2;
        float y = thickness / 2;
        // Out-of-range values are clamped for both the arc and the label, so 150 shows as 100% and
        // -5 shows as 0%.
        int progress = Math.Clamp(Progress, 0, 100);

        canvas.StrokeSize = thickness;
        canvas.StrokeColor = ProgressLeftColor;
        canvas.DrawEllipse(x, y, diameter, diameter);

        canvas.StrokeColor = ProgressColor;
        // At 100 a full ellipse replaces the arc, and at 0 nothing is drawn over the background
        // ring.
        if (progress >= 100)
        {
            canvas.DrawEllipse(x, y, diameter, diameter);
        }
        else if (progress > 0)
        {
            // The arc starts at 90 degrees and ends 360*progress/100 degrees lower, drawn
            // clockwise and not closed; for example, 25 gives 90 to 0, a quarter turn.
            canvas.DrawArc(x, y, diameter, diameter, 90, 90 - 360 * progress / 100f, true, false);
        }

        canvas.FontColor = TextColor;
        canvas.FontSize = (float)Size / 10;
        // The label fills the band below the ring, from y = Size with a height of Size/4 across
        // the full width, and its font size is a tenth of Size.
        canvas.DrawString($"{progress}%", 0, (float)Size, dirtyRect.Width, (float)Size / 4, HorizontalAlignment.Center, VerticalAlignment.Center);
    }
}
