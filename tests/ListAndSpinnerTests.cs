using System.Collections.Generic;
using Xunit;

namespace Tests
{
    public class ListAndSpinnerTests
    {
        private static void press(ModuleRun m, string button)
        {
            m.Set(button, 1);
            m.Set(button, 0);
        }

        [Fact]
        public void ListUpMovesThePositionAndTheEnablesFollow()
        {
            var m = new ModuleRun("AMLISTUPDN");
            m.Set("LISTLEN", 5);
            m.Set("LISTPOSITION_FB", 2);
            m.WaitFor("DOWN_EN", 1);
            m.WaitFor("UP_EN", 1);
            press(m, "UP");
            m.WaitFor("LISTPOSITION", 1);
            m.WaitFor("UP_EN", 0);
            Assert.Equal("1", m.Last("DOWN_EN"));
        }

        [Fact]
        public void ListStaysWithinOneToLengthAndDoesNothingAtTheEnds()
        {
            var m = new ModuleRun("AMLISTUPDN");
            m.Set("LISTLEN", 3);
            m.Set("LISTPOSITION_FB", 9);            // above the length: clamped to the last entry
            m.WaitFor("UP_EN", 1);
            Assert.Null(m.Last("DOWN_EN"));
            press(m, "DOWN");                        // at the end: nothing
            press(m, "UP");
            m.WaitFor("LISTPOSITION", 2);
            m.Set("LISTPOSITION_FB", 1);
            press(m, "UP");                          // at the start: nothing
            press(m, "DOWN");
            press(m, "DOWN");
            m.WaitFor("DOWN_EN", 0);
            Assert.Equal(new List<string> { "2", "3" }, m.Values("LISTPOSITION"));
        }

        [Fact]
        public void SpinnerGivesHHMMAndFeedbackSetsThePositions()
        {
            var m = new ModuleRun("AMSPINNER2HHMM", new Dictionary<string, ushort> { { "MMMINUTES", 15 } });
            m.Set("HH", 15);
            m.Set("MM", 3);
            m.WaitFor("HHMM", 1430);
            m.Set("HHMM_FB", 945);
            m.WaitFor("MM_FB", 4);
            Assert.Equal("10", m.Last("HH_FB"));
            m.Set("HHMM_FB", 2575);                  // clamped to 23:59
            m.WaitFor("HH_FB", 24);
            m.WaitFor("MM_FB", 4);
        }

        [Fact]
        public void SpinnerWarnsOnlyWhenMinutesDoNotDivideSixty()
        {
            using (var captured = new ConsoleCapture(true))
            {
                new ModuleRun("AMSPINNER2HHMM", new Dictionary<string, ushort> { { "MMMINUTES", 15 } });
                Assert.DoesNotContain("Cannot divide 60", captured.ToString());
                new ModuleRun("AMSPINNER2HHMM", new Dictionary<string, ushort> { { "MMMINUTES", 7 } });
                Assert.Contains("Cannot divide 60 by MMminutes parameter 7", captured.ToString());
            }
        }
    }
}
