using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace Plugin.EvteTor.Tests
{
    public class AtgarderTests
    {
        [Fact]
        public void EveryProblemThatIsCheckedGivesItsAction()
        {
            TestMachine machine = new TestMachine();
            machine.UseEmptyClient();
            DataSet server = TestMachine.Server("Microsoft SQL Server 2008 - 10.0.5500.0");
            // Each change away from Server's healthy defaults triggers one action. "Off" gives
            // TruncateLogOnChkpt, 97% used gives both ProcentVarning and ProcentSparr, and a
            // tempdb collation unlike the database's gives FelaktigDatabasCollation.
            server.Tables["sp_dboption"].Rows[0]["Varde"] = "Off";
            server.Tables["sysfiles"].Rows[0]["Percent_used"] = 97m;
            server.Tables["tempdb_collation"].Rows[0][0] = "SQL_Latin1_General_CP1_CI_AS";
            // Packet size 512 and timeout 100 give the two BDE warnings. The empty client gives
            // the four client actions.
            machine.UseAlias("mittalias", "SERVER NAME", machine.Write("server.xml", server), "DATABASE NAME", "cydemex", "TDS PACKET SIZE", "512", "TIMEOUT", "100");
            EvteTor evteTor = new EvteTor("mittalias");
            evteTor.Load();

            Set<EnumAtgarder> atgarder = AtgarderUtil.GetAtgarderInfo(evteTor);

            Set<EnumAtgarder> expected = new Set<EnumAtgarder>();
            foreach (EnumAtgarder atgard in new[] { EnumAtgarder.CydemexPSFilSaknas, EnumAtgarder.ODBCFilSaknas, EnumAtgarder.Framework114322Saknas,
                EnumAtgarder.IngenPrinter, EnumAtgarder.TruncateLogOnChkpt, EnumAtgarder.FelaktigDatabasCollation, EnumAtgarder.TDSPacketSizeVarning,
                EnumAtgarder.TimeoutVarning, EnumAtgarder.ProcentVarning, EnumAtgarder.ProcentSparr })
            {
                expected.Add(atgard);
            }
            // Both sides are compared as Set text. The order that text prints in does not follow
            // the order of adding (see SetKeepsTheEnumValuesItIsGiven).
            Assert.Equal(expected.ToString(), atgarder.ToString());
        }

        [Fact]
        public void AHealthyMachineAndDatabaseGiveNoAction()
        {
            TestMachine machine = new TestMachine();
            machine.UseClient();
            machine.UseServer(TestMachine.Server("Microsoft SQL Server 2008 - 10.0.5500.0"));
            EvteTor evteTor = new EvteTor("mittalias");
            evteTor.Load();

            Assert.Equal("[]", AtgarderUtil.GetAtgarderInfo(evteTor).ToString());
        }

        [Fact]
        public void SetKeepsTheEnumValuesItIsGiven()
        {
            Set<EnumAtgarder> set = new Set<EnumAtgarder>().Add(EnumAtgarder.IngenPrinter).Add(EnumAtgarder.ProcentSparr);
            Set<EnumAtgarder> other = new Set<EnumAtgarder>().Add(EnumAtgarder.ProcentSparr).Add(EnumAtgarder.TimeoutVarning);

            Assert.True(set.Contains(EnumAtgarder.IngenPrinter));
            Assert.False(set.Contains(EnumAtgarder.TimeoutVarning));
            // The operators & and | return new sets and leave set unchanged, as the next assertion
            // shows.
            Assert.Equal("[ProcentSparr]", (set & other).ToString());
            Assert.Equal("[ProcentSparr,IngenPrinter,TimeoutVarning]", (set | other).ToString());
            Assert.Equal("[ProcentSparr,IngenPrinter]", set.ToString());
            Set<EnumAtgarder> same = new Set<EnumAtgarder>().Add(EnumAtgarder.ProcentSparr).Add(EnumAtgarder.IngenPrinter);
            // Equality and hash code go by members, so a set built in another order equals this
            // one and is found in a HashSet.
            Assert.True(set == same);
            Assert.Contains(same, new HashSet<Set<EnumAtgarder>> { set });
            Assert.Equal(2, set.Cardinality);
            Assert.True(set != other);
            // Unlike &, Intersect, Add and Remove change set itself. From here on it holds
            // {ProcentSparr}, then {ProcentSparr, TimeoutVarning}, then {TimeoutVarning}, then
            // nothing.
            Assert.Equal("[ProcentSparr]", set.Intersect(other).ToString());
            Assert.Equal("[ProcentSparr,TimeoutVarning]", set.Add(other).ToString());
            Assert.Equal("[TimeoutVarning]", set.Remove(EnumAtgarder.ProcentSparr).ToString());
            Assert.Equal("[]", set.Remove(other).ToString());
            List<EnumAtgarder> members = new List<EnumAtgarder>();
            foreach (EnumAtgarder atgard in other)
            {
                members.Add(atgard);
            }
            Assert.Equal(new List<EnumAtgarder> { EnumAtgarder.ProcentSparr, EnumAtgarder.TimeoutVarning }, members);
            other.Clear();
            Assert.Equal("[]", other.ToString());
            // A Set whose type argument is not an enum throws as soon as it is made.
            Assert.Throws<ApplicationException>(() => new Set<int>());
        }
    }
}
