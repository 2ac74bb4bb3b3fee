// Stand-in for the Jet SQL dialect of the Jet OLE DB provider (see OleDbConnection.cs): rewrites the Jet
// SQL the client writes into SQLite SQL. Outside string literals and [bracketed] names (which SQLite
// takes as they are):
// - Parameter markers, ? or @name, are bound by position: the n-th becomes @p<n-1>, taking the n-th value.
//   Fewer values than markers is Jet's "No value given for one or more required parameters."
// - SELECT [DISTINCT] TOP n ...  ->  SELECT ... LIMIT n, the LIMIT going at the end of the same
//   parenthesised level (a derived table keeps its own TOP).
// - IIF(a, b, c)  ->  CASE WHEN a THEN b ELSE c END
// - IsNull(x)  ->  (x IS NULL); the two-argument SQL Server form IsNull(x, y), which Jet rejects, is taken
//   as ifnull(x, y).
// - Format(d, 'yyyy-MM-dd HH:mm:ss')  ->  strftime('%Y-%m-%d %H:%M:%S', d), for the date parts yyyy MM dd HH mm ss.
// - DateDiff('s', a, b)  ->  (strftime('%s', b) - strftime('%s', a)); only the seconds interval.
// - Round(x, n), n a number: Jet takes a half to the even side (Round(-0.005, 2) is 0), SQLite's round away
//   from zero; so x*10^n is rounded as Jet does, in a CASE.
// - '+' joins text when one of its two operands is text: a string literal, a parameter whose value is a
//   string, or a parenthesised group (a call's arguments) holding a string literal, e.g. 'url'+A0415,
//   ?+M0159, IsNull(X0701,'')+IsNull(X0702,''). Then it becomes '||'; otherwise it stays an addition,
//   e.g. iif(isnull(A0431),0,A0431)+iif(isnull(A0435),0,A0435).
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
	internal sealed class JetSql
	{
		private static readonly Regex TokenPattern = new Regex(
			@"'(?:[^']|'')*'|\[[^\]]*\]|@\w+|(?!\d)\w+|\d+(?:\.\d+)?|\s+|.", RegexOptions.Singleline);

		/// <summary>A token, or a parenthesised group of nodes (Items).</summary>
		private sealed class Node
		{
			public string Text = "";
			public List<Node> Items;
		}

		private readonly object[] _values;
		private int _markers;

		private JetSql(object[] values)
		{
			_values = values;
		}

		/// <summary>The SQLite text of a Jet statement whose markers take the given values in order.</summary>
		public static string ToSqlite(string sql, object[] values, out int markers)
		{
			MatchCollection tokens = TokenPattern.Matches(sql ?? "");
			int pos = 0;
			JetSql jet = new JetSql(values);
			string result = jet.Emit(Parse(tokens, ref pos, false));
			markers = jet._markers;
			if (markers > values.Length) throw new InvalidOperationException("No value given for one or more required parameters.");
			return result;
		}

		private static List<Node> Parse(MatchCollection tokens, ref int pos, bool nested)
		{
			List<Node> items = new List<Node>();
			while (pos < tokens.Count)
			{
				string token = tokens[pos++].Value;
				if (token == ")" && nested) break;
				Node node = new Node();
				if (token == "(") node.Items = Parse(tokens, ref pos, true);
				else node.Text = token;
				items.Add(node);
			}
			return items;
		}

		private string Emit(List<Node> items)
		{
			StringBuilder sql = new StringBuilder();
			string limit = null;
			for (int i = 0; i < items.Count; i++)
			{
				Node node = items[i];
				string word = node.Text.ToUpperInvariant();
				int next = Next(items, i);
				int prev = Prev(items, i);
				if (word == "TOP" && next >= 0 && Regex.IsMatch(items[next].Text, @"^\d+$")
					&& prev >= 0 && (items[prev].Text.ToUpperInvariant() == "SELECT" || items[prev].Text.ToUpperInvariant() == "DISTINCT"))
				{
					limit = items[next].Text;
					i = next;
				}
				else if (next >= 0 && items[next].Items != null && (word == "IIF" || word == "ISNULL" || word == "FORMAT" || word == "DATEDIFF" || word == "ROUND"))
				{
					List<string> args = new List<string>();
					foreach (List<Node> arg in Split(items[next].Items)) args.Add(Emit(arg));
					sql.Append(Call(node.Text, args));
					i = next;
				}
				else if (node.Text == "+" && (IsText(items, prev, _markers - 1) || IsText(items, next, _markers)))
				{
					sql.Append("||");
				}
				else if (node.Text == "?" || node.Text.StartsWith("@"))
				{
					sql.Append("@p").Append(_markers++);
				}
				else
				{
					sql.Append(node.Items != null ? "(" + Emit(node.Items) + ")" : node.Text);
				}
			}
			if (limit != null) sql.Append(" LIMIT ").Append(limit);
			return sql.ToString();
		}

		private static string Call(string name, List<string> args)
		{
			string function = name.ToUpperInvariant();
			if (function == "IIF" && args.Count == 3)
				return "CASE WHEN " + args[0] + " THEN " + args[1] + " ELSE " + args[2] + " END";
			if (function == "ISNULL" && args.Count == 1)
				return "(" + args[0] + " IS NULL)";
			if (function == "ISNULL" && args.Count == 2)
				return "ifnull(" + args[0] + "," + args[1] + ")";
			if (function == "FORMAT" && args.Count == 2 && args[1].Trim().StartsWith("'"))
				return "strftime(" + args[1].Replace("yyyy", "%Y").Replace("MM", "%m").Replace("dd", "%d")
					.Replace("HH", "%H").Replace("mm", "%M").Replace("ss", "%S") + "," + args[0] + ")";
			if (function == "DATEDIFF" && args.Count == 3 && args[0].Trim().ToLowerInvariant() == "'s'")
				return "(strftime('%s'," + args[2] + ")-strftime('%s'," + args[1] + "))";
			if (function == "ROUND" && args.Count == 2 && Regex.IsMatch(args[1].Trim(), @"^\d+$"))
			{
				string scaled = "((" + args[0] + ")*1e" + args[1].Trim() + ")", whole = "CAST(" + scaled + " AS INTEGER)";
				return "(CASE WHEN abs(" + scaled + "-" + whole + ")=0.5 AND " + whole + "%2=0 THEN " + whole
					+ " ELSE round(" + scaled + ") END/1e" + args[1].Trim() + ")";
			}
			return name + "(" + string.Join(",", args) + ")";
		}

		// Whether the operand at items[i] is text; marker is the value index if it is a parameter marker.
		private bool IsText(List<Node> items, int i, int marker)
		{
			if (i < 0) return false;
			Node node = items[i];
			if (node.Items != null) return HasLiteral(node.Items);
			if (node.Text.StartsWith("'")) return true;
			if (node.Text == "?" || node.Text.StartsWith("@")) return marker >= 0 && marker < _values.Length && _values[marker] is string;
			int args = Next(items, i);
			return args > i && items[args].Items != null && HasLiteral(items[args].Items);
		}

		private static bool HasLiteral(List<Node> items)
		{
			return items.Exists(n => n.Text.StartsWith("'") || (n.Items != null && HasLiteral(n.Items)));
		}

		private static List<List<Node>> Split(List<Node> items)
		{
			List<List<Node>> args = new List<List<Node>>();
			args.Add(new List<Node>());
			foreach (Node node in items)
			{
				if (node.Text == ",") args.Add(new List<Node>());
				else args[args.Count - 1].Add(node);
			}
			return args;
		}

		private static int Next(List<Node> items, int i)
		{
			for (i++; i < items.Count; i++)
				if (items[i].Items != null || items[i].Text.Trim() != "") return i;
			return -1;
		}

		private static int Prev(List<Node> items, int i)
		{
			for (i--; i >= 0; i--)
				if (items[i].Items != null || items[i].Text.Trim() != "") return i;
			return -1;
		}
	}
}
