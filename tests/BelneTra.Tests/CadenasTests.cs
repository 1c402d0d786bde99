/*
 * Tests for the CidString helpers that pad and cut strings, strip accents, quote a list for SQL,
 * turn an SQL statement into C# source, take substrings with loose bounds and build seeded filler
 * text. Each test compares the results with literal strings, so the tests share no state and can
 * run in any order.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace BelneTra.Tests
{
    public class CadenasTests
    {
        [Fact]
        public void FillString_RellenaYCorta()
        {
            // Shorter text is padded with spaces and longer text is cut, so "abcdef" at 3 gives
            // "abc". A fill pattern is repeated, so "ab" followed by "xyx" reaches 5. With null
            // text, an empty pattern and -3, the expected result is three spaces.
            Assert.Equal("ab   ", CidString.FillString("ab", 5));
            Assert.Equal("abc", CidString.FillString("abcdef", 3));
            Assert.Equal("abxyx", CidString.FillString("ab", "xy", 5));
            Assert.Equal("   ", CidString.FillString(null, "", -3));
        }

        [Fact]
        public void QuitarAcentos_CambiaCadaAcentuada()
        {
            // Each accented vowel becomes its plain letter and keeps its case, and ç and Ç become
            // c and C.
            Assert.Equal("Cancion AEIOU aeiou u c C", CidString.QuitarAcentos("Canción ÁÉÍÓÚ àëìöù ü ç Ç"));
        }

        [Fact]
        public void SQL_List_CitaYDuplicaComillas()
        {
            // Each item is wrapped in single quotes, with inner quotes doubled. A null item
            // becomes '', and the items are joined with ", " between "( " and " )". An empty or
            // null list gives "( )".
            Assert.Equal("( 'MA', 'O''X', '' )", CidString.SQL_List(new List<string> { "MA", "O'X", null }));
            Assert.Equal("( )", CidString.SQL_List(new List<string>()));
            Assert.Equal("( )", CidString.SQL_List(null));
        }

        [Fact]
        public void SQLSent_To_CSharpStr_EncadenaLineasYReemplazaValores()
        {
            string N = Environment.NewLine;
            // The blank line is dropped, and each other line becomes a literal ending in " \n",
            // joined by " +". By default only the quoted value '@Id' gets a Replace line, and it
            // gets only one although it appears twice. The values 'x' and '' get none.
            string Codigo = CidString.SQLSent_To_CSharpStr("SELECT * FROM T\r\n\r\nWHERE Id = '@Id' AND N = 'x' AND M = ''\r\nAND O = '@Id'");
            Assert.Equal("string Sent_SQL;" + N + "Sent_SQL = \"SELECT * FROM T \\n\" + " + N
                + "\"WHERE Id = '@Id' AND N = 'x' AND M = '' \\n\" + " + N + "\"AND O = '@Id' \\n\";" + N + N + N
                + "Sent_SQL = Sent_SQL.Replace(\"@Id\", \"\");" + N, Codigo);
            // A statement ending in a line break: its last line with text closes the expression.
            Codigo = CidString.SQLSent_To_CSharpStr("SELECT *\nFROM Pedidos\n");
            Assert.Equal("string Sent_SQL;" + N + "Sent_SQL = \"SELECT * \\n\" + " + N + "\"FROM Pedidos \\n\";" + N + N + N, Codigo);
            // Passing false adds a Replace line for the plain value 'b' as well.
            Codigo = CidString.SQLSent_To_CSharpStr("SELECT '@A', 'b'", false);
            Assert.EndsWith("Replace(\"@A\", \"\");" + N + "Sent_SQL = Sent_SQL.Replace(\"b\", \"\");" + N, Codigo);
        }

        [Fact]
        public void Subcadena_Y_SubRango()
        {
            // Subcadena takes a start and a length, and the length is clipped at the end: (3, 10)
            // gives "DE". SubRango takes inclusive start and end indexes, so (1, 3) gives "BCD"
            // and an end past the string is clipped. A start at or past the end, or null text,
            // gives "".
            Assert.Equal("BC", CidString.Subcadena("ABCDE", 1, 2));
            Assert.Equal("DE", CidString.Subcadena("ABCDE", 3, 10));
            Assert.Equal("", CidString.Subcadena("ABCDE", 5, 1));
            Assert.Equal("", CidString.Subcadena(null, 0, 1));
            Assert.Equal("BCD", CidString.SubRango("ABCDE", 1, 3));
            Assert.Equal("CDE", CidString.SubRango("ABCDE", 2, 5));
            Assert.Equal("", CidString.SubRango("ABCDE", 7, 8));
        }

        [Fact]
        public void GenerateCrap_LongitudYCaracteres()
        {
            // Both the negative length and the positive one give 300 characters. Every character
            // lies between 33 and 124 and is never a single quote.
            List<string> Cadenas = new List<string> { CidString.GenerateCrap(-300), CidString.GenerateCrap(300, 7) };
            foreach (string S in Cadenas)
            {
                Assert.Equal(300, S.Length);
                foreach (char C in S)
                    Assert.True(C >= 33 && C <= 124 && C != '\'', "caracter " + (int)C);
            }
            // The same seed, 7, must give the same string again.
            Assert.Equal(Cadenas[1], CidString.GenerateCrap(300, 7));
        }
    }
}
