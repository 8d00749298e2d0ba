/*
 * Checks that an XPGroupBox folds and unfolds from header clicks, that expanding restores the
 * 200-pixel height, and that StateChanged fires for both code-set and clicked changes.
 */
using System;
using System.Windows.Forms;
using Quatevia.Windows.Forms;
using Xunit;

namespace AgrafSsr.Tests
{
    public class XPGroupBoxTests
    {
        [Fact]
        public void UnClicSurLEnteteReplieEtDeplieLeGroupe()
        {
            using (var form = new Form { Width = 400, Height = 400 })
            {
                var gb = new XPGroupBox { Text = "Options MED", Width = 300, Height = 200 };
                form.Controls.Add(gb);
                form.Show();
                int nbEvenements = 0;
                gb.StateChanged += (s, e) => nbEvenements++;
                Cursor.Position = gb.PointToScreen(new System.Drawing.Point(10, 5));

                // OnMouseUp is protected on Control, so reflection calls it to simulate the click.
                var mouseUp = typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // Left single click at (10, 5), matching the cursor placed over the header.
                var args = new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0);
                gb.Status = XPGroupBox.GroupBoxState.Collapsed;     // état posé par le code, puis clic : hauteur d'origine
                Assert.True(gb.Height < 40, "hauteur repliée par Status " + gb.Height);
                // The first click from the code-set Collapsed state expands the box back to its
                // original 200 height.
                mouseUp.Invoke(gb, new object[] { args });
                Assert.Equal(200, gb.Height);

                mouseUp.Invoke(gb, new object[] { args });

                Assert.Equal(XPGroupBox.GroupBoxState.Collapsed, gb.Status);
                Assert.True(gb.Height < 40, "hauteur repliée " + gb.Height);

                mouseUp.Invoke(gb, new object[] { args });
                Assert.Equal(XPGroupBox.GroupBoxState.Expanded, gb.Status);
                Assert.Equal(200, gb.Height);
                // Four events: one from the Status assignment plus one for each of the three
                // clicks.
                Assert.Equal(4, nbEvenements);
                gb.Refresh();
            }
        }
    }
}
