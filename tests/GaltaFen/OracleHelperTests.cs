/*
 * Tests OracleHelper against a new SQLite file for each test, set through the static ConnString.
 * The constructor fills it with row 1 holding values and row 2 holding NULL Name and Count, bound
 * through null parameters. SQLite returns integer columns and COUNT as long, which is why the
 * asserts compare with 2L and 1L.
 */
using System;
using System.Data.OracleClient;
using System.IO;
using GaltaFen;
using Xunit;

namespace Tests.GaltaFen
{
    public class OracleHelperTests
    {
        public class Row
        {
            public int Id { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Non-default starting values let the mapping test see which properties the mapping
            /// left untouched.
            /// </summary>
            public int Count { get; set; } = -1;
            public string Extra { get; set; } = "kept";
        }

        public OracleHelperTests()
        {
            OracleHelper.ConnString = "Data Source=" + Path.Combine(Path.GetTempPath(), "sql-" + Guid.NewGuid() + ".db");
            OracleHelper.ExecuteNonQuery("CREATE TABLE item (Id INTEGER, Name TEXT, Count INTEGER)");
            OracleHelper.ExecuteNonQuery("INSERT INTO item VALUES (1, 'one', 10)");
            OracleHelper.ExecuteNonQuery("INSERT INTO item VALUES (:id, :name, :count)", new[]
            {
                new OracleParameter(":id", 2), new OracleParameter(":name", null), new OracleParameter(":count", null)
            });
        }

        [Fact]
        public void StatementsRunWithAndWithoutParameters()
        {
            // Count = Count changes no data, yet both rows count as affected, so 2 is returned.
            Assert.Equal(2, OracleHelper.ExecuteNonQuery("UPDATE item SET Count = Count"));
            Assert.Equal(2L, OracleHelper.ExecuteScalar("SELECT COUNT(*) FROM item"));
            Assert.Equal("one", OracleHelper.ExecuteScalar("SELECT Name FROM item WHERE Id = :id", new[] { new OracleParameter(":id", 1) }));
            // No matching row gives null, while a row whose column is NULL gives DBNull.Value.
            Assert.Null(OracleHelper.ExecuteScalar("SELECT Name FROM item WHERE Id = 9"));
            Assert.Equal(DBNull.Value, OracleHelper.ExecuteScalar("SELECT Name FROM item WHERE Id = 2"));
        }

        [Fact]
        public void ReadersAndDataSetsReturnTheRows()
        {
            using (var reader = OracleHelper.GetDataReader("SELECT Name FROM item ORDER BY Id"))
            {
                Assert.True(reader.Read());
                Assert.Equal("one", reader["Name"]);
                Assert.True(reader.Read());
                Assert.False(reader.Read());
            }
            using (var reader = OracleHelper.GetDataReader("SELECT Id FROM item WHERE Name = :name", new[] { new OracleParameter(":name", "one") }))
            {
                Assert.True(reader.Read());
                Assert.Equal(1L, reader["Id"]);
            }
            Assert.Equal(2, OracleHelper.GetDataSet("SELECT * FROM item").Tables[0].Rows.Count);
            var table = OracleHelper.GetDataSet("SELECT * FROM item WHERE Id = :id", new[] { new OracleParameter(":id", 2) }).Tables[0];
            Assert.Equal(2L, table.Rows[0]["Id"]);
        }

        [Fact]
        public void RowsMapToModelsWithNullAndMissingColumns()
        {
            var rows = OracleHelper.GetModelBySQL<Row>("SELECT * FROM item ORDER BY Id");
            Assert.Equal(2, rows.Count);
            Assert.Equal(1, rows[0].Id);
            Assert.Equal("one", rows[0].Name);
            // Count arrives from SQLite as a long and is converted into the int property.
            Assert.Equal(10, rows[0].Count);
            Assert.Equal("kept", rows[0].Extra);
            // In row 2 a NULL text column becomes an empty string and a NULL integer column leaves
            // Count at -1; Extra has no column and keeps "kept".
            Assert.Equal("", rows[1].Name);
            Assert.Equal(-1, rows[1].Count);
        }
    }
}
