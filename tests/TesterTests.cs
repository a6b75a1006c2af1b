/*
 * Tests for the script compiler, optimizer, statement saving and loading, expression parser, and
 * the two testers. Helpers write script and .sactd files into a fresh temporary folder, capture
 * console text, compile the folder's Main.sac, and run a script while collecting its output.
 * Results are checked against the printed dump of the compiled script and against the text the
 * testers write into .sactd files. Each helper call makes its own folder, so tests never read each
 * other's files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ExprParser;
using StmParser;
using Test;
using Xunit;
using static ExprParser.ExprParser;

public class TesterTests
{
    ///<summary> Пишет файлы (путь, текст, путь, текст...) в новую временную папку </summary>
    static string Dir(params string[] files)
    {
        // A new Guid name gives each call an empty folder of its own.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // Arguments come in path/text pairs, so an odd count throws at files[i + 1].
        for (int i = 0; i < files.Length; i += 2)
        {
            // Creates subfolders such as "a" for paths like "a/Main.sac".
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, files[i])));
            File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
        }
        return dir;
    }
    
    /// <summary>
    /// Console.Out is process-wide; the finally block restores it even when the action throws, so
    /// later tests do not write into this test's buffer.
    /// </summary>
    static string Printed(Action a)
    {
        var w = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(w);
        try
        {
            a();
        }
        finally
        {
            Console.SetOut(old);
        }
        return w.ToString();
    }
    
    /// <summary>
    /// The Script constructor parses and checks the code, so compile errors surface here; every
    /// caller must therefore provide a "Main.sac" entry.
    /// </summary>
    static Script Compile(params string[] files) => new Script(Path.Combine(Dir(files), "Main.sac"), new MiscData.ExecParams());
    
    static string Run(Script scr)
    {
        var otp = new StringBuilder();
        // Each output string gets a trailing "\n", so two Output statements give "a\nb\n".
        scr.otp = s => otp.Append(s + "\n");
        scr.Execute();
        return otp.ToString();
    }
    
    [Fact]
    public void ExecTesterAppendsThenChecksExpectations()
    {
        string dir = Dir("a/Main.sac", "Output 1+1\n", "a/0.sactd", "", "b/Main.sac", "x=\"b\"\nOutput x\n", "b/0.sactd", "");
        Assert.Equal("", Printed(() => new ExecTester().Test(dir)));
        // On the first run, the empty 0.sactd is filled with keys marked by a leading space, and
        // 1+1 appears folded to "2".
        Assert.Equal("\n #ExpOptCode\nMain.sac\\#\nOutput \"2\" //Const\n\n #ExpOtp\n2\n%stoped\n", File.ReadAllText(dir + "/a/0.sactd"));
        // Removing the space turns the recorded keys into expectations that the next run checks.
        foreach (string f in new[] { dir + "/a/0.sactd", dir + "/b/0.sactd" }) File.WriteAllText(f, File.ReadAllText(f).Replace(" #", "#"));
        string b = File.ReadAllText(dir + "/b/0.sactd");
        Assert.Equal("", Printed(() => new ExecTester().Test(dir)));
        Assert.Equal(b, File.ReadAllText(dir + "/b/0.sactd"));
        // Adding an extra line "c" to the expected output makes the b folder fail its check.
        File.WriteAllText(dir + "/b/0.sactd", b.Replace("%stoped", "c\n%stoped"));
        Assert.Equal($"{dir}/b: Error, wrong output!\n", Printed(() => new ExecTester().Test(dir)));
    }
    
    [Fact]
    public void CompTesterReportsWrongCodeAndGoesOnAfterException()
    {
        // a's expected code differs from the compiled dump; b's Output has no parameter, and the
        // tester must report it and still go on.
        string dir = Dir("a/Main.sac", "Output 1\n", "a/0.sactd", "#ExpOptCode\nMain.sac\\#\nOutput 1\n", "b/Main.sac", "Output\n", "b/0.sactd", "");
        string printed = Printed(() => new CompTester().Test(dir));
        Assert.Contains($"{dir}/a: Error, wrong code!\n", printed);
        Assert.Contains($"Exception in {dir}/b: StmParser.InsufficientStmParamCount", printed);
    }
    
    [Fact]
    public void TooLongScriptIsAborted()
    {
        // The sleep runs longer than the tester's time limit, so the recorded output is
        // "%aborted".
        string dir = Dir("Main.sac", "Sleep 6000\n", "0.sactd", "");
        Printed(() => new ExecTester().Test(dir));
        Assert.EndsWith("#ExpOtp\n%aborted\n", File.ReadAllText(dir + "/0.sactd"));
    }
    
    [Fact]
    public void OptimizeFoldsSubstitutesAndDropsAssignments()
    {
        // x=5 is constant, so x+1 becomes "6" and x*100 becomes 500, and the assignment is
        // dropped. r comes from Random, so Output r and y=r*2 stay. z is never assigned, so it
        // prints "". y keeps its name after #next.
        Script scr = Compile("Main.sac", "x=5\nOutput x+1\nSleep x*100\nRandom r\nOutput r\ny=r*2\n#next\nOutput y\nOutput z\n");
        string code = "Main.sac#\nOutput \"6\" //Const\nSleep 500 //Const\nRandom r //Const\nOutput r\ny=r*2\n\nMain.sac#next\nOutput y\nOutput \"\" //Const\n\n";
        Assert.Equal(code, scr.ToString());
        // A second Optimize leaves the dump unchanged.
        scr.Optimize();
        Assert.Equal(code, scr.ToString());
    }
    
    [Fact]
    public void ScriptRunsStatements()
    {
        Script scr = Compile("Main.sac", "Random R\nx=R\nSleep 200\nOutput \"v\"+x\n");
        var time = Stopwatch.StartNew();
        string otp = Run(scr);
        // The bound is 190, not 200, to allow for timer granularity.
        Assert.True(time.ElapsedMilliseconds >= 190);
        double v = double.Parse(otp.Substring(1), StmBase.nfi);
        Assert.True(v >= 0 && v < 1, otp);
    }
    
    [Fact]
    public void SngDefAndFRef()
    {
        string f2 = "!SngDef k=Num:const=2*3\n!SngDef lim=Num:readonly\n";
        string main = "!FRef \"F2.sac\"\nOutput k+1\n!SngDef s=Str\ns=5\nOutput s+1\n!SngDef n=Num\nn=\"4\"\nOutput n+1\n";
        Script scr = Compile("Main.sac", main, "F2.sac", f2);
        // k is the constant 6, so k+1 gives 7. The Str variable s stores "5", so s+1 gives "51".
        // The Num variable n turns "4" into 4, so n+1 gives 5.
        Assert.Equal("7\n51\n5\n", Run(scr));
        Assert.Contains("F2.sac#\n!SngDef k=Num:const=6\n!SngDef lim=Num:readonly\n", scr.ToString());
        Assert.Throws<CannotOverrideConstException>(() => Compile("Main.sac", main + "k=1\n", "F2.sac", f2));
        Assert.Contains("readonly", Assert.Throws<ScriptException>(() => Compile("Main.sac", main + "lim=1\n", "F2.sac", f2)).Message);
        Assert.Throws<InvalidVarTypeException>(() => Compile("Main.sac", "!SngDef v=Int\n"));
        Assert.Throws<ConflictingVarTypesException>(() => Compile("Main.sac", "!SngDef a=Num\n!SngDef a=Str\n"));
    }
    
    [Fact]
    public void StatementsLoadAsSaved()
    {
        // n=r-r+2 cannot be folded because r is only known at run time, so Sleep n uses the
        // computed 2.
        Script scr = Compile("Main.sac", "!SngDef c=Str:const=\"q\"\n!SngDef n=Num\nRandom r\nn=r-r+2\nOutput n*3\nSleep n\nOutput 1\nSleep 1\n");
        string code = scr.ToString(), otp = Run(scr);
        foreach (StmBlock b in scr.blocks)
            b.stms = b.stms.Select(s =>
            {
                // Each statement gets its own stream, which is rewound before Load reads the kind
                // byte.
                var ms = new MemoryStream();
                s.Save(new BinaryWriter(ms));
                ms.Position = 0;
                return StmBase.Load(new BinaryReader(ms));
            }).ToList();
        Assert.Equal(code, scr.ToString());
        Assert.Equal(otp, Run(scr));
    }
    
    [Fact]
    public void LoadSettingsReadsKeysAndValues()
    {
        var t = new CompTester();
        // A line with a space before "#" ends the previous value without becoming a setting, so
        // only two settings remain and the blank line stays inside the value.
        t.SettingsFile = Path.Combine(Dir("0.sactd", "#MainFName\nA.sac\n#ExpOptCode\nl1\n\nl2\n #ExpOtp\nx\n"), "0.sactd");
        t.LoadSettings();
        Assert.Equal("A.sac", t.main_fname);
        Assert.Equal("l1\n\nl2", t.exp_opt_code);
        Assert.Equal(2, t.Settings.Count);
    }
    
    [Fact]
    public void ExpressionsParseFoldAndPrint()
    {
        // Wraps the parsed expression, takes its main part, folds it and reads the constant.
        object Fold(string s) => OptExprWrapper.FromExpr(Expr.FromString(s)).GetMain().Optimize().GetRes();
        Assert.Equal(3.0, Fold("10-2*3-1"));
        Assert.Equal("a3", Fold("\"a\"+(1+2)"));
        // The escaped quote stays in the string, null adds nothing, and 1 is appended, giving x"1.
        Assert.Equal("x\"1", Fold("\"x\\\"\"+null+1"));
        Assert.Equal("(x-1)*(y-(2-z))/-2", OptExprWrapper.FromExpr(Expr.FromString("(X-1)*(y-(2-z))/-2")).ToString());
        Assert.Contains("1+", Assert.Throws<FormatException>(() => Expr.FromString("1+")).Message);
        // Quoted text and bracketed groups stay whole, and the trailing space yields an empty last
        // piece.
        Assert.Equal(new[] { "Output", "\"a \\\" b\"", "(1 + 2)", "" }, SmartSplit("Output \"a \\\" b\" (1 + 2) "));
        Assert.Equal(new[] { "a", "b=c" }, SmartSplit("a=b=c", "=", 2));
    }
    
    [Fact]
    public void StatementErrors()
    {
        Assert.Contains("Jump", Assert.Throws<ScriptException>(() => Compile("Main.sac", "Jump x\n")).Message);
        Assert.Throws<InsufficientStmParamCount>(() => Compile("Main.sac", "Sleep\n"));
        Assert.Throws<InvalidSleepLengthException>(() => Compile("Main.sac", "Sleep 0-5\n"));
        // x is assigned in an earlier block and is not substituted across the label, so the
        // negative length is only found at run time.
        Assert.Throws<InvalidSleepLengthException>(() => Run(Compile("Main.sac", "x=0-5\n#l\nSleep x\n")));
    }
}
