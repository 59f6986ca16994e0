/*
 * Converts one delimited journal export into a quoted comma-separated journal file in three passes
 * inside ConvertFile. The first pass parses each data row into a JournalEntry, the second derives
 * a link pattern and tax labels from each entry and its neighbours, and the third formats and
 * writes every entry. The caller sets the public options and ClosingDate before calling
 * ConvertFile, and the instance keeps no other state between calls. A detection, parse or
 * date-range failure is reported in a message box and returns before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace Ledger
{
    public class JournalConverter
    {
        /// <summary>
        /// Last day of the accounting period. Every entry must fall within the year ending on it,
        /// and a date in the seven-character slash form is replaced by it.
        /// </summary>
        public System.DateTime ClosingDate;
        /// <summary>
        /// MergeTaxColumns folds tax into the amount and forces the not-applicable tax label,
        /// ExtendedColumnsEnabled decides whether department columns are read, and UnlimitedRows
        /// lifts the cap of 20 converted rows.
        /// </summary>
        public bool MergeTaxColumns, ExtendedColumnsEnabled, UnlimitedRows;
        //  関数：文字の先頭、末尾に”付加
        private string Quote(string text)
        {
            //  引数  文字列
            //  返値  先頭末尾に”付加した文字列
            if (text.Length > 0 && text.Substring(0, 1) == "\"") return text;
            // Text that already starts with a quote is returned unchanged so quoting is not
            // doubled; an empty string becomes a pair of quotes.
            return "\"" + text + "\"";
        }
        //  関数：文字型→数値型
        private int ToInt(string text)
        {
            //  引数  文字列
            //  返値  文字列数値の整数型数値
            if (text.Length > 0) return System.Int32.Parse(text);
            // An empty field counts as 0; any other non-numeric text makes Int32.Parse throw,
            // which ConvertFile's catch reports as a conversion error for that row.
            return 0;
        }
        /// <summary>
        /// Removes every double quote, including any inside the text, not only the surrounding
        /// pair.
        /// </summary>
        private string Unquote(string text)
        {
            //
            //  ”の除去
            //
            //  引数  文字列
            //  返値  ”無し文字列
            //
            return text.Replace("\"", "");
        }
        //
        //  変換主処理
        //
        //  引数  変換元仕訳ファイル(会計王形式)
        //  　　  保存先仕訳ファイル(弥生会計形式)
        //
        public void ConvertFile(string inputPath, string outputPath)
        {
            // Read with Encoding.Default, the same encoding used to write the output.
            string[] lines = File.ReadAllLines(inputPath, Encoding.Default);
            List<JournalEntry> entries = new List<JournalEntry>();
            //
            //  入力ファイルの判別
            //
            char separator;
            // 'X' means "not yet found"; it is not one of the candidates, so if it is still set
            // after the loop, detection failed.
            separator = 'X';
            // Only the second line is inspected, so a file with one line or none is rejected as
            // undetectable.
            if (lines.Length > 1)
            {
                char[] separators =
                {
                    ',','\t',' '
                };
                // Candidates are tried in the order comma, tab, space, and the first that splits
                // the line into more than 8 fields wins; a tab-separated line with fewer than 9
                // commas therefore falls through to tab.
                for (int i = 0;i < separators.Length;i++)
                {
                    string[] fields = lines[1].Split(separators[i]);
                    if (fields.Length > 8)
                    {
                        separator = separators[i];
                        break;
                    }
                }
            }
            if (separator == 'X')
            {
                MessageBox.Show("区切り文字を判別できませんでした。\r\nファイルを確認して下さい。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            //---------
            //  各行
            //---------
            int converted = 0;
            // Starting at 1 means the first line is never converted. Any line containing "//"
            // anywhere is skipped entirely, without error and without counting toward the row
            // limit.
            for (int row = 1;row < lines.Length;row++)
            {
                //
                //  行内データの取り込み
                //
                if (lines[row].IndexOf("//") < 0)
                {
                    // Columns are read by fixed index up to 28, so a row with fewer than 29 fields
                    // throws and is reported below. This holds even with extended columns off,
                    // because the flag and amount columns after the departments are always read.
                    // Columns 3, 5, 7, 15, 17 and 19 are never read.
                    try
                    {
                        string[] cols = lines[row].Split(separator);
                        JournalEntry entry = new JournalEntry();

                        // Group and line number use Int32.Parse directly, so unlike ToInt an empty
                        // field here throws.
                        entry.EntryGroup = System.Int32.Parse(cols[0]);
                        entry.LineNumber = System.Int32.Parse(cols[1]);

                        string dateText = cols[2].Replace("\"", "");
                        // An eight-character date with no slash is yyyyMMdd; for example, 20120401
                        // becomes "2012/04/01".
                        if (dateText.Length == 8 && dateText.IndexOf("/") < 0)
                        {
                            //2012/01/01
                            entry.Date = System.DateTime.Parse(dateText.Substring(0, 4) + "/" + dateText.Substring(4, 2) + "/" + dateText.Substring(6, 2));
                        }
                        else if (dateText.Length == 7)
                        {
                            // A seven-character date without a slash is split 3+2+2 into year,
                            // month and day. One with a slash is not parsed at all; it marks a
                            // year-end entry dated ClosingDate.
                            if (dateText.IndexOf("/") < 0)
                            {
                                //2012/01/01
                                entry.Date = System.DateTime.Parse(dateText.Substring(0, 3) + "/" + dateText.Substring(3, 2) + "/" + dateText.Substring(5, 2));
                            }
                            else
                            {
                                entry.IsYearEnd = 1;
                                entry.Date = ClosingDate;
                            }
                        }
                        else
                        {
                            // Any other date, such as 2012/4/1, is parsed with the current culture.
                            entry.Date = System.DateTime.Parse(dateText);
                        }

                        // The accepted window is the year ending on ClosingDate, exclusive at the
                        // start: with a closing day of 31 March, the same day one year earlier is
                        // rejected, while 1 April through that 31 March is accepted. One
                        // out-of-range row stops the whole conversion and nothing is written.
                        if (entry.Date <= ClosingDate.AddYears(-1) || entry.Date > ClosingDate)
                        {
                            MessageBox.Show("仕訳日が会計期間外になっています。\r\n決算日を確認して下さい。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }

                        //
                        //借方
                        //
                        entry.DebitAccount = Unquote(cols[4]);
                        entry.DebitSubAccount = Unquote(cols[6]);
                        // Department comes from column 8 only in extended mode; otherwise it is
                        // written as an empty quoted field.
                        entry.DebitDepartment = ExtendedColumnsEnabled ? Unquote(cols[8]) : "";
                        // The flag and tax-flag columns must be numeric or empty to parse, but
                        // their values are not used in the output.
                        entry.DebitFlag = ToInt(cols[9]);
                        entry.DebitTaxCategory = ToInt(cols[10]);
                        entry.DebitTaxFlag = ToInt(cols[11]);
                        entry.DebitTaxRate = ToInt(cols[12]);
                        //  　金額
                        entry.DebitAmount = ToInt(cols[13]);
                        //  　消費税額
                        entry.DebitTaxAmount = ToInt(cols[14]);
                        // Folds tax into the amount: an amount of 1000 with tax 80 becomes 1080
                        // and 0. This matches the not-applicable label set in the second pass in
                        // this mode.
                        if (MergeTaxColumns)
                        {
                            entry.DebitAmount += entry.DebitTaxAmount;
                            entry.DebitTaxAmount = 0;
                        }

                        //
                        //貸方
                        //
                        entry.CreditAccount = Unquote(cols[16]);
                        entry.CreditSubAccount = Unquote(cols[18]);
                        entry.CreditDepartment = ExtendedColumnsEnabled ? Unquote(cols[20]) : "";
                        entry.CreditFlag = ToInt(cols[21]);
                        entry.CreditTaxCategory = ToInt(cols[22]);
                        entry.CreditTaxFlag = ToInt(cols[23]);
                        entry.CreditTaxRate = ToInt(cols[24]);
                        //  　金額
                        entry.CreditAmount = ToInt(cols[25]);
                        //  　消費税額
                        entry.CreditTaxAmount = ToInt(cols[26]);

                        if (MergeTaxColumns)
                        {
                            entry.CreditAmount += entry.CreditTaxAmount;
                            entry.CreditTaxAmount = 0;
                        }

                        // The summary joins two columns with no separator between them.
                        entry.Summary = Unquote(cols[27]) + Unquote(cols[28]);

                        entries.Add(entry);
                        converted++;

                        // In limited mode the loop stops after the 20th successfully parsed row;
                        // later rows are not read or validated.
                        if (UnlimitedRows == false && converted == 20) break;
                    }
                    catch (System.Exception err)
                    {
                        // The reported row is the zero-based array index, so "n" refers to the
                        // (n+1)th line of the file. Entries gathered so far are discarded and no
                        // output is written.
                        System.Windows.Forms.MessageBox.Show("変換エラーが発生しました。\r\n    " + inputPath
                            + "\r\n発生箇所：\r\n    " + row.ToString() + "行\r\n" + err.Message
                            , "警告", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
            }
            //
            //  仕訳パターンと税区分の設定
            //
            for (int idx = 0;idx < entries.Count;idx++)
            {
                // Bit 0x1 is set when the previous entry continues the same journal (same group,
                // line number one lower, same date), and bit 0x2 when the next entry does. Rows
                // that are not adjacent in the file are never linked, even if they share a group.
                int linkFlags = 0;
                if (idx > 0)
                {
                    if (entries[idx - 1].EntryGroup == entries[idx].EntryGroup
                        //仕訳番号
                        && entries[idx - 1].LineNumber + 1 == entries[idx].LineNumber
                        //行番号
                        && (entries[idx - 1].Date == entries[idx].Date))
                        //仕訳日
                        linkFlags |= 0x1;
                }
                if (idx < entries.Count - 1)
                {
                    if (entries[idx].EntryGroup == entries[idx + 1].EntryGroup
                        //仕訳番号
                        && entries[idx].LineNumber + 1 == entries[idx + 1].LineNumber
                        && entries[idx].Date == entries[idx + 1].Date)
                        //行番号
                        //仕訳日
                        linkFlags |= 0x2;
                }
                // For example, three rows of one group with line numbers 1, 2 and 3 on the same
                // date get flags 2, 3 and 1, and patterns 2110, 2100 and 2101; a lone row gets
                // flag 0 and pattern 2111.
                switch (linkFlags)
                {
                    //0000→単一行仕訳
                    //0001→仕訳末尾
                    //0010→仕訳先頭
                    //0011→仕訳中間
                    // 1 1 1 1 
                    // 8 4 2 1 
                    case 0: entries[idx].Pattern = 2111; break;
                    case 1: entries[idx].Pattern = 2101; break;
                    case 2: entries[idx].Pattern = 2110; break;
                    case 3: entries[idx].Pattern = 2100; break;
                }
                //  借方税区分
                string debitTaxLabel = "";
                // A category outside 0 to 6 leaves the label empty. Otherwise the rate is appended
                // only for a non-zero category and only for rates 1, 3, 5, 8 or 10, so category 3
                // with rate 8 gets the category-three name plus "8%", while rate 7 leaves the bare
                // name.
                if (MergeTaxColumns == false)
                {
                    switch (entries[idx].DebitTaxCategory)
                    {
                        case 0: debitTaxLabel = "対象外"; break;
                        case 1: debitTaxLabel = "課税売上簡易一種"; break;
                        case 2: debitTaxLabel = "課税売上簡易二種"; break;
                        case 3: debitTaxLabel = "課税売上簡易三種"; break;
                        case 4: debitTaxLabel = "課税売上簡易四種"; break;
                        case 5: debitTaxLabel = "課税売上簡易五種"; break;
                        case 6: debitTaxLabel = "課税売上簡易六種"; break;
                    }
                    if (entries[idx].DebitTaxCategory != 0)
                    {
                        switch (entries[idx].DebitTaxRate)
                        {
                            case 1: debitTaxLabel = debitTaxLabel + entries[idx].DebitTaxRate.ToString() + "%"; break;
                            case 3: debitTaxLabel = debitTaxLabel + entries[idx].DebitTaxRate.ToString() + "%"; break;
                            case 5: debitTaxLabel = debitTaxLabel + entries[idx].DebitTaxRate.ToString() + "%"; break;
                            case 8: debitTaxLabel = debitTaxLabel + entries[idx].DebitTaxRate.ToString() + "%"; break;
                            case 10: debitTaxLabel = debitTaxLabel + entries[idx].DebitTaxRate.ToString() + "%"; break;
                        }
                    }
                }
                else
                {
                    // With merged tax columns, category and rate are ignored and every entry gets
                    // the fixed not-applicable label.
                    debitTaxLabel = "対象外";
                }
                entries[idx].DebitTaxLabel = debitTaxLabel;

                //  貸方税区分
                string creditTaxLabel = "";
                // Same mapping as the debit side, applied to the credit category and rate.
                if (MergeTaxColumns == false)
                {
                    switch (entries[idx].CreditTaxCategory)
                    {
                        case 0: creditTaxLabel = "対象外"; break;
                        case 1: creditTaxLabel = "課税売上簡易一種"; break;
                        case 2: creditTaxLabel = "課税売上簡易二種"; break;
                        case 3: creditTaxLabel = "課税売上簡易三種"; break;
                        case 4: creditTaxLabel = "課税売上簡易四種"; break;
                        case 5: creditTaxLabel = "課税売上簡易五種"; break;
                        case 6: creditTaxLabel = "課税売上簡易六種"; break;
                    }
                    if (entries[idx].CreditTaxCategory != 0)
                    {
                        switch (entries[idx].CreditTaxRate)
                        {
                            case 1: creditTaxLabel = creditTaxLabel + entries[idx].CreditTaxRate.ToString() + "%"; break;
                            case 3: creditTaxLabel = creditTaxLabel + entries[idx].CreditTaxRate.ToString() + "%"; break;
                            case 5: creditTaxLabel = creditTaxLabel + entries[idx].CreditTaxRate.ToString() + "%"; break;
                            case 8: creditTaxLabel = creditTaxLabel + entries[idx].CreditTaxRate.ToString() + "%"; break;
                            case 10: creditTaxLabel = creditTaxLabel + entries[idx].CreditTaxRate.ToString() + "%"; break;
                        }
                    }
                }
                else
                {
                    creditTaxLabel = "対象外";
                }
                entries[idx].CreditTaxLabel = creditTaxLabel;
            }
            //
            //  弥生会計形式の出力データ
            //
            List<string> outLines = new List<string>();
            for (int n = 0;n < entries.Count;n++)
            {
                JournalEntry e = entries[n];
                // Output columns run in order: pattern, group, year-end marker, date, then for
                // each side account, sub-account, department, tax label, amount and tax amount,
                // then the summary and fixed trailing columns. Numbers are written unquoted and
                // text quoted; because Unquote removed every quote on input, Quote always wraps
                // these text fields.
                string line = Quote(e.Pattern.ToString());
                line = line + "," + e.EntryGroup.ToString();
                // Only entries dated from the seven-character slash form get the marker text; all
                // others get an empty quoted field.
                if (e.IsYearEnd == 1)
                {
                    line += ",\"本決\"";
                }
                else
                {
                    line += ",\"\"";
                }
                // The date is rewritten with four-digit year and zero-padded month and day,
                // whatever its input form.
                line = line + "," + Quote(e.Date.ToString("yyyy/MM/dd"));
                // Spaces are stripped from account names only; sub-account, department and summary
                // keep theirs.
                line = line + "," + Quote(e.DebitAccount.Replace(" ", ""));
                line = line + "," + Quote(e.DebitSubAccount);
                line = line + "," + Quote(e.DebitDepartment);
                line = line + "," + Quote(e.DebitTaxLabel);
                //notax
                line = line + "," + e.DebitAmount;
                //tax
                line = line + "," + e.DebitTaxAmount;
                line = line + "," + Quote(e.CreditAccount.Replace(" ", ""));
                line = line + "," + Quote(e.CreditSubAccount);
                line = line + "," + Quote(e.CreditDepartment);
                line = line + "," + Quote(e.CreditTaxLabel);
                //notax
                line = line + "," + e.CreditAmount;
                //tax
                line = line + "," + e.CreditTaxAmount;
                //  摘要
                line = line + "," + Quote(e.Summary);
                line += ",\"\"";
                line += ",\"\"";
                line += ",3";
                line += ",\"\"";
                line += ",\"\"";
                line += ",\"\"";
                line += ",\"\"";
                line += ",\"\"";

                outLines.Add(line);
            }
            //
            //  出力
            //
            File.WriteAllLines(outputPath, outLines.ToArray(), Encoding.Default);

            // At this point the output has been written, replacing any existing file, even when
            // there are zero entries. The count is rows parsed, so it is at most 20 in limited
            // mode.
            MessageBox.Show("変換処理が終了しました。\r\n\r\n"
                    + inputPath + "\r\n   ↓\r\n" + outputPath
                    + "\r\n\r\n変換件数：" + converted.ToString() + "件"
                    , "実行結果", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// One parsed row: identifiers, date, year-end flag, raw tax category, rate and amounts for
        /// each side, plus the labels and pattern filled in by the second pass. Text fields start
        /// as empty strings, so an unset label is written as an empty quoted field.
        /// </summary>
        public class JournalEntry
        {
            /// <summary>
            /// IsYearEnd is 1 only for seven-character slash dates and 0 otherwise; Pattern stays 0
            /// until the second pass sets it.
            /// </summary>
            public int EntryGroup, LineNumber, IsYearEnd, Pattern;
            public System.DateTime Date = new System.DateTime();
            public string DebitAccount = "", DebitSubAccount = "", DebitDepartment = "";
            public int DebitFlag, DebitTaxCategory, DebitTaxFlag, DebitTaxRate, DebitAmount, DebitTaxAmount;
            public int CreditAmount, CreditTaxAmount, CreditFlag, CreditTaxCategory, CreditTaxFlag, CreditTaxRate;
            public string DebitTaxLabel = "", CreditAccount = "", CreditSubAccount = "", CreditDepartment = "", CreditTaxLabel = "", Summary = "";
        }
    }
}
