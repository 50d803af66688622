/*
 * Checks framework rules the game's jobs rely on: how the large-number formatter changes unit, how
 * the JSON parser reads nested, missing and null keys, how localization falls back, and how the
 * object pool reuses and trims instances. The class sits in the "Engine" collection, so xUnit
 * never runs it alongside the other engine test classes.
 */
using System.Reflection;
using GartaNix.SimpleJSON;
using UnityEngine;
using Xunit;

namespace GartaNix.Tests
{
    /// <summary>
    /// Rules of the game's framework classes that every job leans on.
    /// </summary>
    [Collection("Engine")]
    public class FrameworkTests
    {
        /// <summary>
        /// 999.9 shows as "999" and 999999 shows as "999.9K", so the formatter cuts digits rather
        /// than rounding. 2.5e18 shows the unit "ab".
        /// </summary>
        [Theory]
        [InlineData(999.9, "999")]
        [InlineData(999999, "999.9K")]
        [InlineData(2.5e18, "2.5ab")]
        public void LargeNumbersChangeUnitAtEachThousand(double number, string shown)
        {
            Assert.Equal(shown, LargeNumberDisplayer.NumberToString(number));
        }

        [Fact]
        public void JsonReadsNestedObjectsAndMissingKeysReadAsNull()
        {
            // The escaped quote inside the list's object checks that the parser copes with
            // escapes; only the list's count is asserted.
            JSONNode node = JSON.Parse("{ \"Version\": { \"Version\": { \"Value\": 322 } }, \"RateGame\": { \"waveLoop\": \"5\", \"on\": true },"
                + " \"list\": [1, { \"a\": \"b\\\"c\" }], \"none\": null }");

            Assert.Equal(322, node["Version"]["Version"]["Value"].AsInt);
            // A number node's ToString gives the bare digits, without quotes.
            Assert.Equal("322", node["Version"]["Version"]["Value"].ToString());
            // "waveLoop" holds the string "5", and AsInt still parses it to 5.
            Assert.Equal(5, node["RateGame"]["waveLoop"].AsInt);
            Assert.True(node["RateGame"]["on"].AsBool);
            Assert.Equal(2, node["list"].Count);

            Assert.True(node["RateGame"] != null);
            Assert.False(node["RateGame"].ContainsKey("maxDeniedTimes"));
            // A missing key and an explicit JSON null both compare equal to null.
            Assert.True(node["missing"] == null && node["none"] == null);
            // The missing key still returns a JSONNull object rather than a real null, so the
            // chained indexing below does not throw and reads as 0.
            Assert.IsType<JSONNull>(node["missing"]);
            Assert.Equal(0, node["missing"]["deeper"]["Value"].AsInt);
            Assert.Equal(0, node["missing"].Count);
        }

        [Fact]
        public void LocalizationFallsBackToEnglishThenToTheKey()
        {
            Localization localization = Localization.Instance;
            localization.SetLanguage(Language.French, false);
            string french = localization.GetString("UI_SETTINGS_ON");
            localization.SetLanguage(Language.German, false);
            string noTable = localization.GetString("UI_SETTINGS_ON");
            string missing = localization.GetString("UI_ABOUT_99");
            // English is restored before any assert, so a failing assert cannot leave German on
            // the shared Localization instance for later tests.
            localization.SetLanguage(Language.English, false);

            Assert.Equal("Activé", french);
            Assert.Equal("On", noTable);
            Assert.Equal("UI_ABOUT_99", missing);
        }

        [Fact]
        public void PoolReusesKilledInstancesAndShrinksToItsLimit()
        {
            GameObject prefab = EngineHost.CreatePrefab("PooledThing");
            GameObject managerObject = new GameObject("PoolManager");
            GameObject poolObject = new GameObject("PooledThingPool");
            poolObject.transform.SetParent(managerObject.transform);
            Pool pool = poolObject.AddComponent<Pool>();
            // The pool's prefab and limit are private and are set by reflection before PoolManager
            // is added, with the pool already parented under the manager's object.
            typeof(Pool).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pool, prefab);
            typeof(Pool).GetField("limit", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pool, 1);
            managerObject.AddComponent<PoolManager>();

            GameObject first = prefab.Spawn(Vector3.zero);
            // With nothing killed, a second spawn makes a new instance even though the limit is 1.
            GameObject second = prefab.Spawn(Vector3.zero);
            Assert.NotSame(first, second);

            first.Kill();
            Assert.False(first.activeSelf);
            GameObject reused = prefab.Spawn(new Vector3(2f, 0f, 0f));
            Assert.Same(first, reused);
            Assert.True(reused.activeSelf);
            Assert.Equal(2f, reused.transform.position.x);

            reused.Kill();
            second.Kill();
            pool.ShrinkToLimit();
            // Two dead instances against a limit of 1: after ShrinkToLimit the pool must own
            // exactly one of them, which the exclusive-or checks.
            Assert.True(pool.IsResponsibleForObject(first) ^ pool.IsResponsibleForObject(second));
        }
    }
}
