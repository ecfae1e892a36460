/*
 * Paints a calendar header by hand: OnPaint hands its Graphics to RenderHead, which fills the
 * client area with the style's background brush, passes the pen and bounds to
 * BorderPainter.smethod_0, fills an inset area with FillBrush, then draws Title. Title, FillBrush
 * and Style are read only at paint time, and setting them does not repaint the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Models;

namespace ns97
{
public partial class ctrCalendarHead : UserControl
{
	private IContainer components;

	private string title;

	private Brush fillBrush;

	private HeadStyle style;

	public string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}

	public Brush FillBrush
	{
		get
		{
			return fillBrush;
		}
		set
		{
			fillBrush = value;
		}
	}

	public HeadStyle Style
	{
		get
		{
			return style;
		}
		set
		{
			style = value;
		}
	}

	public ctrCalendarHead()
	{
		InitializeComponent();
		// UserPaint sends all drawing through OnPaint, and ResizeRedraw repaints after each size
		// change so the size-based rectangles are recomputed.
		SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, value: true);
		base.DoubleBuffered = true;
		// RenderHead dereferences Style without a null check, so it must be set before the first
		// paint.
		Style = new HeadStyle();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		RenderHead(e.Graphics);
	}

	protected void RenderHead(Graphics graphics)
	{
		Rectangle rectangle = new Rectangle(0, 0, Width, Height);
		if (Style.Brush_1 != null)
		{
			graphics.FillRectangle(Style.Brush_1, rectangle);
		}
		BorderPainter.smethod_0(graphics, Style.Pen_0, rectangle);
		// For a 100x20 control the inset is (3,3) sized 95x15, leaving 3 pixels at top and left
		// but 2 at bottom and right.
		Rectangle rect = new Rectangle(rectangle.Left + 3, rectangle.Top + 3, rectangle.Width - 5, rectangle.Height - 5);
		if (FillBrush != null)
		{
			graphics.FillRectangle(FillBrush, rect);
		}
		graphics.MeasureString(Title, Style.Font_0);
		// The text box starts at (1,3) and is 4 pixels smaller each way, e.g. 96x16 for a 100x20
		// control.
		rectangle = new Rectangle(1, 3, Width - 4, Height - 4);
		graphics.DrawString(Title, Style.Font_0, Style.Brush_0, rectangle, TextFormats.stringFormat_0);
	}

	private void ctrCalendarHead_Load(object sender, EventArgs e)
	{
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		SuspendLayout();
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.Name = "ctrCalendarHead";
		Load += ctrCalendarHead_Load;
		ResumeLayout(performLayout: false);
	}
}
}
