// The player program: loads the first scene of the scene list and runs it, printing the game's log, and turns the
// commands typed on standard input into game time and pointer input (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same on any machine locale; text that
    /// is not a number throws FormatException, which the loop reports as a bad command.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Main()
    {
        // Console logging is switched on before the reset and the scene load, so their log lines
        // are printed too.
        Player.LogToConsole = true;
        Player.Reset();
        Player.LoadScene(0);
        Player.Frame();
        string line;
        // The loop ends at the end of standard input, where ReadLine returns null, or on a quit
        // command.
        while ((line = Console.ReadLine()) != null)
        {
            // Splits on single spaces and drops empty entries, so "tap  1 2" gives three tokens;
            // blank lines and lines starting with # are skipped without being echoed.
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#"))
            {
                continue;
            }
            // Each command is echoed with "> " so that the output it produces can be told apart.
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (a[0])
                {
                    case "wait":
                        // With no argument, waits one Player.FrameStep.
                        Player.Wait(a.Length > 1 ? Num(a[1]) : Player.FrameStep);
                        break;
                    case "click":
                        // Drops "click " and keeps the rest verbatim, so the name may contain
                        // spaces; a bare "click" throws ArgumentOutOfRangeException, which the
                        // ArgumentException handler prints.
                        Player.Click(line.Trim().Substring(6));
                        break;
                    case "tap":
                        Player.Tap(new Vector2(Num(a[1]), Num(a[2])));
                        break;
                    case "drag":
                        // Tokens after the name are read as x y pairs, and an odd last number is
                        // ignored: "drag h 1 2 3 4" has 6 tokens and gives (6-2)/2 = 2 points.
                        var points = new Vector2[(a.Length - 2) / 2];
                        for (int i = 0; i < points.Length; i++)
                        {
                            points[i] = new Vector2(Num(a[2 + 2 * i]), Num(a[3 + 2 * i]));
                        }
                        Player.Drag(a[1], points);
                        break;
                    case "show":
                        Console.Write(Player.Show());
                        break;
                    case "find":
                        Player.FindText(a[1]).ForEach(Console.WriteLine);
                        break;
                    case "type":
                        TMPro.TMP_InputField input = Player.Find(a[1])?.GetComponent<TMPro.TMP_InputField>();
                        if (input == null)
                        {
                            Console.WriteLine("type: no text field at " + a[1]);
                            break;
                        }
                        // Skips "type", the field name and the two spaces around it: "type f hi"
                        // gives 6 + 1 = 7, leaving "hi"; with no text the Substring throws and its
                        // message is printed.
                        input.text = line.Trim().Substring(6 + a[1].Length);
                        break;
                    case "cheat":
                        // Arguments are handed over as strings; the cheat's call builder converts
                        // them to the parameter types.
                        object result = ALSATO.CheatManager.Run(a[1], a.Skip(2).ToArray<object>());
                        if (result != null)
                        {
                            Console.WriteLine(result);
                        }
                        break;
                    case "screen":
                        Screen.SetResolution(int.Parse(a[1]), int.Parse(a[2]), true);
                        break;
                    case "quit":
                        return;
                    default:
                        Console.WriteLine("unknown command: " + a[0]);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                // Reached when a token is missing or a number does not parse.
                Console.WriteLine("bad command: " + line.Trim());
            }
            catch (ArgumentException e)
            {
                // Covers unknown cheat names, wrong argument counts or unconvertible arguments
                // reported by the call builder, and out-of-range substrings.
                Console.WriteLine(e.Message);
            }
            catch (TargetInvocationException e)
            {
                // A cheat invoked by reflection that throws arrives wrapped, so the inner
                // exception's message is the one shown.
                Console.WriteLine("cheat failed: " + e.InnerException?.Message);
            }
        }
    }
}
