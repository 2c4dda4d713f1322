// Stand-in for WebDataService1.svc, the ADO.NET Data Service over Northwind.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WebDataService1
{
    public static class Program
    {
        static readonly string[] Columns = { "CustomerID", "CompanyName", "ContactName", "ContactTitle", "Address", "City", "Region", "PostalCode", "Country", "Phone", "Fax" };
        static readonly string[] Functions = { "<", "=", ">", "lt", "eq", "gt" };
        static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices", M = D.NamespaceName + "/metadata", Atom = "http://www.w3.org/2005/Atom";
        static readonly StringComparer Text = StringComparer.InvariantCultureIgnoreCase;

        public static void Main(string[] args)
        {
            string[][] customers = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "northwind-customers.tsv"))
                .Select(line => line.Split('\t').Select(field => field == "" ? null : field).ToArray()).ToArray();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Func<string, string> query = name => context.Request.QueryString[name] ?? "";
                XElement answer;
                if (context.Request.Url.AbsolutePath.EndsWith("/Count"))
                {
                    answer = new XElement(D + "Count", Filter(customers, query("where").Trim('\'').Replace("''", "'"), "^it\\.(\\w+) (\\S+) \"%?(.*?)%?\"$", "\"").Count());
                }
                else
                {
                    // Only one comparison or one substringof call is understood; any other $filter
                    // fails the pattern and returns every row, unlike ADO.NET Data Services, which
                    // parses the full filter language.
                    string filter = Regex.Replace(query("$filter"), "^substringof\\('(.*)',(\\w+)\\)$", "$2 LIKE '$1'");
                    IEnumerable<string[]> rows = Filter(customers, filter, "^(\\w+) (\\w+) '(.*)'$", "'");
                    string[] order = query("$orderby").Split(' ');
                    int column = Array.IndexOf(Columns, order[0]);
                    if (column >= 0)
                    {
                        rows = order.Length > 1 ? rows.OrderByDescending(row => row[column], Text) : rows.OrderBy(row => row[column], Text);
                    }
                    // $skip and $top must both be present here, since an empty value cannot be
                    // parsed, unlike ADO.NET Data Services, where both are optional.
                    answer = new XElement(Atom + "feed", rows.Skip(int.Parse(query("$skip"))).Take(int.Parse(query("$top"))).Select(row => new XElement(Atom + "entry",
                        new XElement(Atom + "id", args[0] + "WebDataService1.svc/Customers('" + row[0] + "')"),
                        new XElement(Atom + "content", new XAttribute("type", "application/xml"), new XElement(M + "properties",
                            Columns.Select((name, i) => new XElement(D + name, row[i] ?? (object)new XAttribute(M + "null", true))))))));
                }
                context.Response.ContentType = "application/atom+xml";
                context.Response.Close(Encoding.UTF8.GetBytes(answer.ToString()), false);
            }
        }

        static IEnumerable<string[]> Filter(IEnumerable<string[]> rows, string condition, string pattern, string quote)
        {
            Match match = Regex.Match(condition, pattern);
            int column = Array.IndexOf(Columns, match.Groups[1].Value);
            string function = match.Groups[2].Value;
            string value = match.Groups[3].Value.Replace(quote + quote, quote);
            return !match.Success ? rows : rows.Where(row => row[column] != null && (function == "LIKE"
                ? row[column].IndexOf(value, StringComparison.InvariantCultureIgnoreCase) >= 0
                : Math.Sign(Text.Compare(row[column], value)) == Array.IndexOf(Functions, function) % 3 - 1));
        }
    }
}
