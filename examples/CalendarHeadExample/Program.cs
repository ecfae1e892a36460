using System;
using System.Drawing;
using System.Windows.Forms;
using ns97;

// A form hosting the calendar head. With a file name as argument it saves the painted head as PNG and closes.
static class Program
{
	[STAThread]
	static void Main(string[] args)
	{
		Form form = new Form { Text = "ctrCalendarHead", ClientSize = new Size(240, 80) };
		ctrCalendarHead head = new ctrCalendarHead { Title = "December 2026", FillBrush = Brushes.LightSteelBlue, Dock = DockStyle.Top, Height = 30 };
		head.Style.Brush_1 = Brushes.White;
		form.Controls.Add(head);
		if (args.Length > 0)
		{
			form.Shown += (s, e) =>
			{
				using (Bitmap bitmap = new Bitmap(head.Width, head.Height))
				{
					head.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
					bitmap.Save(args[0]);
				}
				form.Close();
			};
		}
		Application.Run(form);
	}
}
