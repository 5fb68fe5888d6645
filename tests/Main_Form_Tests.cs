/*
 * Checks the window's startup state, port toggling and port-name cleanup by calling its internal
 * members directly. The assembly-wide setting runs test classes one at a time, since this class
 * and Device_Tests both open /tmp/ttyHID0.
 */
using System;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HID_CardReader_Monitor.Tests
{
    public class Main_Form_Tests
    {
        [Fact]
        public void Start_Shows_The_Default_Fields_And_A_Timed_Log()
        {
            using (Main_Form Form = new Main_Form())
            {
                // The seven fields in Parameter_Keys order, as startup fills them.
                Assert.Equal(new decimal[] { 26, 1, 8, 3, 9, 16, 5 }, Form.Parameter_Fields.Select(Field => Field.Value));
                Assert.Matches(@"\d\d:\d\d:\d\d:\d\d\d  Ready", Form.Log_Text.Text);
            }
        }

        [Fact]
        public void Port_Opens_Closes_And_A_Bad_One_Is_Logged()
        {
            using (Main_Form Form = new Main_Form())
            {
                Form.Port_Name_Combo.Text = "/tmp/ttyHID0";
                Form.Open_Close_Button_Click(null, EventArgs.Empty);
                Assert.True(Form.Comm.Port.IsOpen);
                Form.Open_Close_Button_Click(null, EventArgs.Empty);
                Assert.False(Form.Comm.Port.IsOpen);

                Form.Port_Name_Combo.Text = "/tmp/no_such_port9";
                Form.Open_Close_Button_Click(null, EventArgs.Empty);
                // Only the start of the message is matched, since the exception text after it
                // varies.
                Assert.Matches(@"\d\d:\d\d:\d\d:\d\d\d  Can't open port /tmp/no_such_port9", Form.Log_Text.Text);
            }
            Assert.Equal("COM4", Global_Functions.Get_Fixed_Port_Name("COM4 AT Interface)"));
            Assert.Equal("", Global_Functions.Get_Fixed_Port_Name("COM"));
        }
    }
}
