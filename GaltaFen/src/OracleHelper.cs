/*
 * Runs SQL against Oracle through System.Data.OracleClient using one static connection string.
 * Every call builds a fresh connection from the Connection property and disposes it before
 * returning. The exception is the data-reader methods, which hand the open connection to the
 * returned reader. Query results can be filled into a DataSet and mapped by reflection onto
 * objects whose property names match column names. ConnString must be set before any call; with
 * the empty default, opening fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Reflection;
using System.Windows.Forms;

namespace GaltaFen
{
    public static class OracleHelper
    {
        private static string _connectionString = "";

        public static string ConnString
        {
            set
            {
                _connectionString = value;
            }
            get
            {
                return _connectionString;
            }
        }
        /// <summary>
        /// Each get returns a new, unopened connection. The methods below read it once into the
        /// command and then use cmd.Connection, because reading Connection again would give a
        /// different object.
        /// </summary>
        public static OracleConnection Connection
        {
            get
            {
                return new OracleConnection(ConnString);
            }
        }

        /// <summary>
        /// 执行查询语句，返回影响的行数
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <returns>影响行数</returns>
        public static int ExecuteNonQuery(string sql)
        {
            var cmd = new OracleCommand(sql, Connection);
            cmd.Connection.Open();
            try
            {
                // Close and Dispose in the finally release the connection whether the statement
                // succeeds or throws.
                return cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Connection.Close();
                cmd.Connection.Dispose();
            }
        }

        /// <summary>
        /// 执行带参数的增删改操作
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="values">参数</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(string sql, OracleParameter[] values)
        {
            var cmd = new OracleCommand(sql, Connection);
            cmd.Connection.Open();
            try
            {
                // A null values array makes AddRange throw after the connection is open; the
                // finally still closes it.
                cmd.Parameters.AddRange(values);
                return cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Connection.Close();
                cmd.Connection.Dispose();
            }
        }

        /// <summary>
        /// 执行一条语句，返回第一行第一列的值
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <returns>object 对象</returns>
        public static object ExecuteScalar(string sql)
        {
            var cmd = new OracleCommand(sql, Connection);
            cmd.Connection.Open();
            try
            {
                // Returns the first column of the first row. The result is null when there are no
                // rows and DBNull.Value when that cell is NULL.
                return cmd.ExecuteScalar();
            }
            finally
            {
                cmd.Connection.Close();
                cmd.Connection.Dispose();
            }
        }


        /// <summary>
        /// 执行带参数的语句
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <param name="values">参数列表</param>
        /// <returns>object 对象</returns>
        public static object ExecuteScalar(string sql, OracleParameter[] values)
        {
            var cmd = new OracleCommand(sql, Connection);
            cmd.Connection.Open();
            try
            {
                cmd.Parameters.AddRange(values);
                return cmd.ExecuteScalar();
            }
            finally
            {
                cmd.Connection.Close();
                cmd.Connection.Dispose();
            }
        }

        /// <summary>
        /// 用来返回OracleDataReader对象
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <returns>OracleDataReader对象</returns>
        public static OracleDataReader GetDataReader(string sql)
        {
            var cmd = new OracleCommand(sql, Connection);
            cmd.Connection.Open();
            try
            {
                //传CloseConnection 关闭reader的时候连接会同时自动关闭
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // No reader owns the connection yet, so it is closed here.
                cmd.Connection.Close();
                cmd.Connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 带参数的执行语句
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <param name="values">参数列表</param>
        /// <returns>OracleDataReader对象</returns>
        public static OracleDataReader GetDataReader(string sql, OracleParameter[] values)
        {
            var cmd = new OracleCommand(sql, Connection);
            // Here parameters are added before Open, so a null array throws while the connection
            // is still closed.
            cmd.Parameters.AddRange(values);
            cmd.Connection.Open();
            try
            {
                //传CloseConnection 关闭reader的时候连接会同时自动关闭
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // No reader owns the connection yet, so it is closed here.
                cmd.Connection.Close();
                cmd.Connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 获得dataset返回给用户
        /// </summary>
        /// <param name="sql">查询sql语句</param>
        /// <returns>dataset集合</returns>
        public static DataSet GetDataSet(string sql)
        {
            var ds = new DataSet();
            var cmd = new OracleCommand(sql, Connection);
            try
            {
                // The connection is never opened here. Fill opens a closed connection itself and
                // closes it again, so the finally only disposes it.
                var oda = new OracleDataAdapter(cmd);
                // Fill stores the result in a new table, which GetModelBySQL reads as Tables[0].
                oda.Fill(ds);
                return ds;
            }
            finally
            {
                cmd.Connection.Dispose();
            }
        }

        /// <summary>
        /// 带参数获得dataset返回给用户
        /// </summary>
        /// <param name="sql">查询sql语句</param>
        /// <param name="values">参数列表</param>
        /// <returns>dataset集合</returns>
        public static DataSet GetDataSet(string sql, OracleParameter[] values)
        {
            var ds = new DataSet();
            var cmd = new OracleCommand(sql, Connection);
            try
            {
                cmd.Parameters.AddRange(values);
                var oda = new OracleDataAdapter(cmd);
                oda.Fill(ds);
                return ds;
            }
            finally
            {
                cmd.Connection.Dispose();
            }
        }

        /// <summary>
        /// 将DataRow转换成实体类对象返回
        /// </summary>
        /// <typeparam name="T">实体类</typeparam>
        /// <param name="dr">Datarow对象</param>
        /// <returns></returns>
        public static T ConvertToModel<T>(DataRow dr)
        {
            // T needs a public parameterless constructor. Only public properties whose name
            // matches a column are set, and the column lookup ignores letter case. All other
            // properties keep their default values.
            var obj = Activator.CreateInstance<T>();
            PropertyInfo[] ps = obj.GetType().GetProperties();
            foreach (PropertyInfo p in ps)
            {
                //只有字段列中有这个属性
                if (dr.Table.Columns.Contains(p.Name))
                {
                    var val = dr[p.Name].ToString();
                    // String properties get the cell's text, so a NULL column becomes "". Other
                    // types skip NULL and empty cells and convert the raw cell value; for example,
                    // a decimal 5 column feeding an int property gives 5.
                    if (p.PropertyType.FullName == "System.String")
                    {
                        p.SetValue(obj, Convert.ChangeType(val, p.PropertyType), null);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            p.SetValue(obj, Convert.ChangeType(dr[p.Name], p.PropertyType), null);
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// 将查询结果转换成实体类的泛型集合返回
        /// </summary>
        /// <typeparam name="T">实体类</typeparam>
        /// <param name="sql">sql</param>
        /// <returns>返回一个泛型List集合</returns>
        public static List<T> GetModelBySQL<T>(string sql)
        {
            try
            {
                var list = new List<T>();
                var ds = GetDataSet(sql);
                if (ds == null)
                {
                    return new List<T>();
                }
                // Only the first result table is mapped, one object per row in row order.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    var model = ConvertToModel<T>(dr);
                    list.Add(model);
                }
                return list;
            }
            catch (Exception ex)
            {

                // Any failure, in the query or in the mapping, shows a message box and returns
                // null rather than an empty list, so callers must check for null.
                MessageBox.Show(ex.Message);
                return null;
            }

        }
    }
}
