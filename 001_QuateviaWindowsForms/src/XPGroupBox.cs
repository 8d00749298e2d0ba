using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

namespace Quatevia.Windows.Forms
{
	/// <summary>
	/// Group box with a rounded gradient header that can be collapsed.
	/// </summary>
	public partial class XPGroupBox : GroupBox
	{
		private System.ComponentModel.IContainer components;
		public enum GroupBoxState{Expanded, Collapsed};

		public event EventHandler StateChanged;		
		private GroupBoxState state = GroupBoxState.Expanded;
		private Color backgroundColor = Color.FromArgb(239, 243 , 255);
		private Color headerForeColor = Color.FromArgb(48, 72 , 110);
		private Color borderColor = Color.FromArgb(183, 202 , 234);
		private Color headerBackColor = Color.FromArgb(195, 214 , 255);
		private Icon icon = null;
		private bool canCollapse = true;

		/// <summary>
		///  Colapse when set to true 
		/// </summary>
		[Description("Obtient ou défini une valeur indiquant que le groupe peut-être replier")]
		[Category ("Behavior")]
		public bool CanCollapse 
		{
			get {return canCollapse; }
			set 
			{
 				canCollapse = value;
				Invalidate(headerRect,false);
			}
		}

		/// <summary>
		///  Gets/Sets Background color of the control
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(System.Drawing.Color), "239, 243, 255")]
		[Description("Obtient ou défini la couleur du fond du groupe")]		
		public Color BackgroundColor
		{
			get{return this.backgroundColor;}
			set
			{
				this.backgroundColor = value;
				this.Invalidate(true);


			}

		}

		/// <summary>
		/// Gets/Sets the Header Fore Color
		/// </summary>
		[Description("Obtient ou défini la couleur du texte de l'entête")]
		[Category("Appearance")]
		[DefaultValue(typeof(System.Drawing.Color), "48, 72, 110")]
		public Color HeaderForeColor
		{
			get{return this.headerForeColor;}
			set
			{
				this.headerForeColor = value;
				Invalidate(headerRect,false);

			}

		}
		private Font headerFont;

		/// <summary>
		/// Gets/Sets the Headerfont
		/// </summary>
		[Category("Appearance")]
		[Description("Obtient ou défini la police du texte de l'entête")]
		public Font HeaderFont
		{
			get{return headerFont;}
			set
			{
				// A null font falls back to the base control font, so headerFont stays non-null
				// for DrawString.
				if( value != null )
					this.headerFont = value;
				else
					this.headerFont = base.Font;
				
				this.ComputeHeaderHeight ();

				this.Invalidate();

			}

		}


		private Cursor cursor;

		/// <summary>
		/// Gets and Sets the Status, to change the collapse state
		/// </summary>
		public XPGroupBox.GroupBoxState Status
		{
			get{return this.state;}
			set
			{
				if (this.state != value)
				{
					this.state = value;
					this.ChangeState();
				}
			}
		}

		/// <summary>
		/// Get Height GroupBox 
		/// </summary>
		public int HeightXPGroup
		{
			// This is the control height minus the header, i.e. the part below the header.
			get{return this.Height-this.headerHeight;}
		}

		public XPGroupBox()
		{
			// UserPaint with AllPaintingInWmPaint and DoubleBuffer makes OnPaintBackground and
			// OnPaint draw into the same buffer, which avoids flicker from the layered fills.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.DoubleBuffer , true);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.ComputeHeaderHeight();

			headerFont = this.Font;
			cursor = this.Cursor;
		}

		[EditorBrowsable    (EditorBrowsableState.Never)]
		[Browsable(false)]
		public new FlatStyle FlatStyle
		{
			// This always reports Standard and has no setter; it is hidden from the designer and
			// IntelliSense.
			get{return FlatStyle.Standard;}
		}

		[Browsable(false)]
		[EditorBrowsable    (EditorBrowsableState.Never)]
		public new  Image BackgroundImage
		{
			get{return null;}
		}


		/// <summary>
		/// Gets/Sets the backcolor of the border
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(System.Drawing.Color), "183, 202, 234")]
		[Description("Obtient ou défini la couleur de la bordure du contrôle")]
		public Color BorderColor 
		{
			get {return this.borderColor ; }
			set 
			{
 				this.borderColor = value;
				this.Invalidate();


			}

		}


		/// <summary>
		/// Gets/Sets the background color of the header of the groupbox
		/// </summary>
		[Description("Obtient ou défini la couleur du fond de l'entête")]
		[DefaultValue(typeof(System.Drawing.Color), "195, 214, 255")]
		[Category("Appearance")]		
		public Color HeaderBackColor
		{
			get{return this.headerBackColor;}
			set
			{
				this.headerBackColor = value;
				this.Invalidate(headerRect,false);
			}


		}


		/// <summary>
		/// Gets/Sets the Header Icon
		/// </summary>
		[Category("Appearance")]	
		[Description("Obtient ou défini l'icône qui sera affichée dans l'entête")]
		public Icon Icon 
		{
			get {return icon; }
			set 
			{
 				icon= value;
				Invalidate(headerRect,false);

			}

		}


	
		


		
		


		
		protected override void OnMouseMove (MouseEventArgs e)
		{
			base.OnMouseMove (e);

			// The hit test uses the current screen cursor position converted to client
			// coordinates, not e.Location. The hand cursor only shows over headerRect.
			if (this.headerRect.Contains(PointToClient(Control.MousePosition)))
			{
				this.cursor = this.Cursor;
				this.Cursor = Cursors.Hand;

			}
			else
				this.Cursor = Cursors.Default;
		}
		protected override void OnMouseUp (MouseEventArgs e)
		{
			base.OnMouseUp (e);
			// Clicks on the header fold or unfold the box only while CanCollapse is true.
			if (canCollapse)
				if (this.headerRect.Contains(PointToClient(Control.MousePosition)))
				{
					// Toggling before ChangeState matters: ChangeState reads the new state to
					// decide whether to save the height and shrink, or restore it.
					state= (state==GroupBoxState.Collapsed?GroupBoxState.Expanded:GroupBoxState.Collapsed);
					this.ChangeState();
				}

		}

	

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			Graphics g = pevent.Graphics;

			
			// The whole client area is filled with BackColor first, so the corners outside the
			// rounded paths show that colour.
			using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(this.BackColor))
				g.FillRectangle(brush,new Rectangle(0,0,this.Width,this.Height));

		}

		private int origHeight; // Orginal Height for collapse purpose

		//Notify the Parent Container that The State is changed
		protected void ChangeState() 
		{
			// Change the height of the control to match state

			if(state != GroupBoxState.Expanded)
			{
				// The expanded height is captured just before shrinking, so the next expand
				// restores it.
				origHeight = this.Height;
				// Collapsed height is the header plus one pixel, e.g. headerHeight 20 gives a 21
				// px tall control.
				this.Height = headerHeight + 1;
			}
			else
				this.Height = origHeight;

			// Notify the Parent Container 
			if( StateChanged != null )
				StateChanged(this, EventArgs.Empty);
		}
		// Define the client display rectangle which shows usable area 
		// for placing controls inside of the groupbox
		public override Rectangle DisplayRectangle
		{
			get 
			{
				
				// Child controls sit below the header. For example, Width 200, Height 100 and
				// headerHeight 20 give X 1, Y 21, width 198 and height 72, which leaves 8 px free
				// at the bottom.
				return new Rectangle(1, this.headerHeight + 1, Width - 2 , Height - headerHeight - 8); 
			}
		}

		private int headerHeight;
		private Rectangle headerRect;

		
		protected override void OnPaint (PaintEventArgs e)
		{
			headerHeight = this.ComputeHeaderHeight();
			GraphicsPath rectHeader	=		GetRoundedRect(headerRect, 4);
			// The body outline stops 5 px above the bottom edge. Its radius of 4 stays under half
			// the shorter side, so a rounded rect is drawn unless the control is 8 px high or
			// less.
			GraphicsPath gbRect		=		GetRoundedRect(new Rectangle(0, 0 , Width - 1, Height - 5) , 4);
			
			// Paint the background if expanded
			if (state==GroupBoxState.Expanded)
			{
				// Only the expanded state fills the body and draws its border. A collapsed box
				// shows just the header.
				using (Brush brsFond = new SolidBrush(backgroundColor))
					e.Graphics.FillPath(  brsFond , gbRect );
				// paint border
				using (Pen penBordure = new Pen(borderColor))
					e.Graphics.DrawPath(  penBordure , gbRect  );
			}

			
			// paint header
			System.Drawing.Brush brsHeader =		new System.Drawing.Drawing2D.LinearGradientBrush(headerRect , headerBackColor , backgroundColor , 
				System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
			
			e.Graphics.FillPath	(   brsHeader , rectHeader  );
			using (Pen penBordure = new Pen(borderColor))
				e.Graphics.DrawPath (   penBordure , rectHeader  );
			brsHeader.Dispose();
			rectHeader.Dispose();
			gbRect.Dispose();



			// Padding to the left
			int pad = 5;

			// draw icon
			if (icon!=null)
			{
				e.Graphics.DrawIcon(icon , new Rectangle(pad , 2, headerHeight-2 , headerHeight-2))  ;
				// The text is pushed past the square icon and a 5 px gap, e.g. headerHeight 20
				// gives pad 5 + 20 + 5 = 30.
				pad = pad + headerHeight + 5;

			} // draw Text
			StringFormat textFmt = StringFormat.GenericTypographic ;
			textFmt.LineAlignment = StringAlignment.Center;

			using (Brush brsTexte = new SolidBrush(headerForeColor))
				e.Graphics.DrawString	(Text , headerFont , brsTexte , 
					new Rectangle(pad , 0 , Width - pad , headerHeight), textFmt
					);
			textFmt.Dispose();


			// The enum value indexes imageList1, so Expanded (0) and Collapsed (1) each need an
			// image in that order. The 16 px button is centred vertically, e.g. headerHeight 20
			// puts its top at y 2, and it sits 24 px in from the right edge.
			if (canCollapse)
			{
				//draw collapse button
				e.Graphics.DrawImage(imageList1.Images[(int)state] , new Point(Width- 24 , (headerHeight-16)/2));

				// draw separator
				using (Pen penBordure = new Pen(borderColor))
					e.Graphics.DrawLine( penBordure, new Point(Width - 32 , (headerHeight - 16) /2), new Point(Width - 32 , 16 + (headerHeight - 16)/2));
				// A light line one pixel right of the border-coloured separator gives it a raised
				// look.
				e.Graphics.DrawLine(	SystemPens.ControlLight , new Point(Width - 31, 1 +(headerHeight-16)/2) , new Point(Width - 31, 17 + (headerHeight - 16)/2))	;
			}
		}

		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>

		private System.Windows.Forms.ImageList imageList1;
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container ();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(XPGroupBox));
			this.imageList1 = new System.Windows.Forms.ImageList (this.components);
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size (16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject ("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
		}
		#endregion


		/// <summary>
		/// Returns a rounded rect 
		/// </summary>
		/// <param name="baseRect">Base rectangle</param>
		/// <param name="radius">Radius of the circles on the corners</param>
		/// <returns>A GraphicsPath to paint with</returns>
		private GraphicsPath GetRoundedRect(RectangleF baseRect, float radius)
		{
			// if corner radius is less than or equal to zero, 
			// return the original rectangle 
			if( radius <= 0.0F ) 
			{ 
				GraphicsPath mPath = new GraphicsPath(); 
				mPath.AddRectangle(baseRect); 
				mPath.CloseFigure(); 
				return mPath; 
			} 
			// if the corner radius is greater than or equal to 
			// half the width, or height (whichever is shorter) 
			// then return a capsule instead of a lozenge 
			if( radius >= (Math.Min(baseRect.Width, baseRect.Height)) / 2.0 ) 
				return GetCapsule(baseRect); 
				// create the arc for the rectangle sides and declare 
				// a graphics path object for the drawing 
			float diameter = radius * 2.0F; 
			SizeF sizeF = new SizeF(diameter, diameter); 
			RectangleF arc = new RectangleF(baseRect.Location, sizeF); 
			GraphicsPath path = new GraphicsPath(); 
			// top left arc 
			path.AddArc(arc, 180, 90); 
			// top right arc 
			arc.X = baseRect.Right - diameter; 
			path.AddArc(arc, 270, 90); 
			// bottom right arc 
			arc.Y = baseRect.Bottom - diameter; 
			path.AddArc(arc, 0, 90); 
			// bottom left arc
			arc.X = baseRect.Left;
			path.AddArc(arc, 90, 90);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Returns a capsule (an oval with corners)
		/// </summary>
		/// <param name="baseRect">Base rectangle</param>
		/// <returns>Graphics path to paint</returns>
		private GraphicsPath GetCapsule(RectangleF baseRect)
		{
			float diameter;
			RectangleF arc;
			GraphicsPath path = new GraphicsPath();
			try 
			{
				// A horizontal capsule uses the height as its end diameter, a vertical one uses
				// the width, and a square becomes a circle.
				if (baseRect.Width > baseRect.Height)
				{
					// return horizontal capsule 
					diameter = baseRect.Height;
					SizeF sizeF = new SizeF(diameter, diameter); 
					arc = new RectangleF(baseRect.Location, sizeF);
					path.AddArc(arc, 90, 180);
					arc.X= baseRect.Right - diameter;
					path.AddArc(arc, 270, 180);
				}
				else if (baseRect.Width < baseRect.Height)
				{
					// return vertical capsule
					diameter = baseRect.Width;
					SizeF sizeF = new SizeF(diameter, diameter);
					arc = new RectangleF(baseRect.Location, sizeF);
					path.AddArc(arc, 180, 180);
					arc.Y = baseRect.Bottom - diameter;
					path.AddArc(arc, 0, 180);
				}
				else 
				{
					// return circle
					path.AddEllipse(baseRect); 
				}
			}
			catch(Exception ex)
			{
				// If building the arcs throws, the path falls back to an ellipse over the same
				// rectangle, so callers still get a drawable path.
				path.AddEllipse(baseRect); 
				System.Console.WriteLine(ex.Message);
			}
			finally
			{
				// The figure is closed on every path, including the fallback.
				path.CloseFigure();
			}
			return path; 
		}


	}
}
