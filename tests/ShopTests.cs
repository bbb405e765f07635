using System;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ShopTests
{
    readonly ITestOutputHelper o;
    public ShopTests(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Scratch()
    {
        Play.Guest();
        Play.Do("tap DailyPopup.Show");
        Play.Wait(1);
        Play.Do("tap DailyPopup.OnPointerDown");
        Play.Do("tap DailyPopup.OnPointerUp");
        var sc = DailyPopup.Instance.scroller;
        for (int i = 0; i < 200; i++)
        {
            Engine.Step();
            if (i % 5 == 0) o.WriteLine(i + " pos " + sc.ScrollPosition + " start " + sc.StartDataIndex + " end " + sc.EndDataIndex + " active " + DailyPopup.Instance.isActiveAndEnabled);
        }
        o.WriteLine(Play.Show());
    }
}
