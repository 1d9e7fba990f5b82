/*
 * Checks the PhoneLoad helpers the steps call, against the Android session PhoneTest opens under
 * Phone, with an iOS one added where an Android-only answer needs a contrast.
 */
using galsania;
using litsdk;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace tests
{
    /// <summary>
    /// What the steps rest on in PhoneLoad: element lookup, the Android screen, the session list
    /// the host's exit ends, the designer's phone list and the wait.
    /// </summary>
    public class PhoneLoadTests : PhoneTest
    {
        [Fact]
        public void LookupByLocatorKind()
        {
            var driver = PhoneLoad.GetPhone(Phone).driver;
            // Here "ClassNoSpace" finds the login element by its text, and the single and list
            // lookups must agree.
            Assert.Equal("com.demo:id/login", PhoneLoad.GetWebElement(driver, "ClassNoSpace", "登录").GetAttribute("resource-id"));
            Assert.Equal("com.demo:id/login", PhoneLoad.GetWebElements(driver, "ClassNoSpace", "登录").Single().GetAttribute("resource-id"));
            // An unknown locator kind gives null, not an exception, both for one element and for a
            // list.
            Assert.Null(PhoneLoad.GetWebElement(driver, "Unknown", "x"));
            Assert.Null(PhoneLoad.GetWebElements(driver, "Unknown", "x"));
        }

        [Fact]
        public void CurrentPackageAndActivityOnAndroidOnly()
        {
            Connect("苹果", PhoneType.IOS);
            Assert.Equal("com.demo", PhoneLoad.GetPhone(Phone).GetCurrentPackage());
            Assert.Equal(".Main", PhoneLoad.GetPhone(Phone).GetCurrentActivity());
            // The iOS session answers null to both queries.
            Assert.Null(PhoneLoad.GetPhone("苹果").GetCurrentPackage());
            Assert.Null(PhoneLoad.GetPhone("苹果").GetCurrentActivity());
        }

        [Fact]
        public void OnExitQuitsEverySession()
        {
            Connect("苹果", PhoneType.IOS);
            // OnExit must quit both server sessions and forget both names; Dispose invokes it
            // again afterwards, on the empty list.
            API.OnExit();
            Assert.Empty(Server.Sessions);
            Assert.Null(PhoneLoad.GetPhone(Phone));
            Assert.Null(PhoneLoad.GetPhone("苹果"));
        }

        [Fact]
        public void SetComboBoxListsTheDesignsPhonesOnce()
        {
            ActivityContext design = new ActivityContext();
            design.SetVarStr("设备", "甲");
            API.GetDesignActivityContext = () => design;
            // 甲 appears twice, once through "{设备}" expanded by the design context, so the box must
            // list 甲 then 乙 once each, in first-seen order, and select the first.
            API.GetDesignActivity = type => type == typeof(ConnectActivity).FullName
                ? new List<Activity> { new ConnectActivity { ConfigName = "{设备}" }, new ConnectActivity { ConfigName = "乙" }, new ConnectActivity { ConfigName = "甲" } }
                : new List<Activity>();
            try
            {
                ComboBox box = new ComboBox();
                PhoneLoad.SetComboBox(box);
                Assert.Equal(new object[] { "甲", "乙" }, box.Items.Cast<object>());
                Assert.Equal(0, box.SelectedIndex);
            }
            finally
            {
                // The hooks are static and shared by every test, so they are reset for the tests
                // that follow.
                API.GetDesignActivityContext = null;
                API.GetDesignActivity = null;
            }
        }

        [Fact]
        public void SleepWaitsAndStopsOnCancellation()
        {
            Stopwatch watch = Stopwatch.StartNew();
            PhoneLoad.Sleep(600, Context);
            Assert.True(watch.ElapsedMilliseconds >= 600);
            // A token that is already cancelled must end the wait with OperationCanceledException.
            Assert.Throws<OperationCanceledException>(() => PhoneLoad.Sleep(600, new ActivityContext(new CancellationToken(true))));
        }
    }
}
