/*
 * Builds a bill report from a list of bills, either as HTML through the ReadMedia templates or as
 * plain text lines. Both entry points walk the distinct person ids and then the distinct bill
 * group ids. For each pair, goupRepo supplies the group title, and that person's bills in the
 * group are listed with running numbers. Totals add up GetFinalPrice per money type and convert
 * every non-final type into finalType with ConstProps.GetConvertPrise. A grand total over all
 * bills is added only when more than one person appears.
 */
using GalreMex.droid.Lib.BillWords;
using GalreMex.droid.Lib.Media;
using GalreMex.Models;
using GalreMex.Repo;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace GalreMex.droid.Lib
{
    public class MakeBill
    {
        /// <summary>
        /// Fallback date format used by GetDate whenever the wording type is not the Persian one.
        /// </summary>
        private const string datePattern = "dd/MM/yyyy";
        /// <summary>
        /// Produces one HTML table per person, plus a summary table of every person's converted
        /// total when there are several people, all wrapped by ReadMedia.MakeBill with a
        /// creation-date line.
        /// </summary>
        public async static Task<string> Html(
            List<Bill> bills,
            IBillWords words,
            MoneyType finalType,
            PersonRepo personRepo,
            BillGoupRepo goupRepo,
            MoneyTypeRepo typeRepo)
        {
            List<string> body = new List<string>();
            List<string> totalRow = new List<string>();
            var personIds = bills.Select(m => m.fk_person_bill_id).Distinct();
            int counter = 0;
            // Six matches the number of cells in each bill row (number, title, price, count,
            // discount, final price), so a group title cell spans the whole row.
            int totalSpan = 6;
            // Passed to GetTotalHtml, where it becomes the colspan of the extra per-currency
            // subtotal rows.
            int rowSpan = 4;
            foreach (var personId in personIds)
            {
                var person = await personRepo.Read(personId);
                counter++;
                string rows = "";
                var personBills = bills.Where(m => m.fk_person_bill_id == personId).ToList();
                // Group ids come from the whole bill list, not only this person's bills. A group
                // title row is written whenever goupRepo returns a group for this person and id,
                // even if the person has no bills in it.
                var billGroupsId = bills.Select(m => m.fk_billGroup_bill_id).Distinct().ToList();

                // Bill numbering runs across all groups of one person and restarts only for the
                // next person.
                int counter2 = 0;

                foreach (var gBillId in billGroupsId)
                {
                    BillGroup billParts = await goupRepo.Read(personId, gBillId);
                    if (billParts != null)
                    {
                        rows += $"<tr><td class=\"t-center billtitle\" colspan=\"{totalSpan}\">{billParts.Title}</td></tr>";
                        var gBills = personBills.Where(m => m.fk_billGroup_bill_id == gBillId).ToList();
                        foreach (var bill in gBills)
                        {
                            counter2++;
                            var type = typeRepo.Read(bill.fk_moneyType_bill_id).Result;
                            // Cash discounts show the bill's currency name, and any other discount
                            // type shows a percent sign. For example, Discount 10 with a percent
                            // type renders as "-10%", and a zero discount renders as plain "0".
                            var discountType = bill.DiscountType == DiscountType.Cash ? type?.Name : "%";
                            string discount = bill.Discount == 0 ? "0" : $"-{bill.Discount}{discountType}";
                            rows += "<tr>";
                            rows += $"<td>{counter2}</td>";
                            rows += $"<td>{bill.Title}</td>";
                            rows += $"<td>{bill.Price.ToString("N2")}{type?.Name}</td>";
                            rows += $"<td>{bill.Count}</td>";
                            rows += $"<td>{discount}</td>";
                            rows += $"<td>{bill.GetFinalPrice().ToString("N2")}{type?.Name}</td>";
                            rows += "</tr>";
                        }
                    }

                }
                // Returns the first currency subtotal, the converted grand total with the final
                // currency name, the number of currencies, rows for the remaining currencies, and
                // a color chosen by the total's sign.
                GetTotalHtml(typeRepo, personBills, finalType, rowSpan, out string firstPrise, out string allPrise, out string allRows, out string otherDetails, out string color);

                string personTable = ReadMedia.MakePerson(counter.ToString() + "- " + person.Name, color, rows, firstPrise,
                    allPrise, allRows, otherDetails, words);

                body.Add(personTable);
                totalRow.Add($"<tr><td>{counter}</td><td>{person.Name}</td><td>{allPrise}</td></tr>");
            }
            var allBody = string.Join("", body);
            // personIds is a deferred query, so Count re-runs the Distinct over bills. The summary
            // table is added only for two or more people.
            if (personIds.Count() > 1)
            {
                GetTotalHtml(typeRepo, bills, finalType, rowSpan, out string firstP,
                     out string allp, out string allRow, out string detailPrise, out string colorTotal);
                var totalPart = ReadMedia.MakeTotal(string.Join("", totalRow), allp, colorTotal, words);

                return ReadMedia.MakeBill(allBody + totalPart,
                    words.CreateDate + ": " + GetDate(DateTime.Now, words.Type),
                    words);
            }
            return ReadMedia.MakeBill(allBody, words.CreateDate + ": " + GetDate(DateTime.Now, words.Type), words);
        }


        /// <summary>
        /// Produces the plain-text bill as lines joined with Environment.NewLine. addSex puts the
        /// person's sex word into the title, addDate appends each bill's creation date, and
        /// addPaied decides whether paid bills are listed and totalled.
        /// </summary>
        public async static Task<string> Txt(List<Bill> bills, IBillWords words,
                bool addSex,
                bool addDate, bool addPaied,
                MoneyType finalType,
                PersonRepo personRepo,
                BillGoupRepo goupRepo,
                MoneyTypeRepo typeRepo)
        {

            // Every output line is collected here in order. Later steps overwrite or remove the
            // last entries, so the order of Add calls matters.
            List<string> head = new List<string>();
            {
                head.Add(words.AppName);
                head.Add(words.CreateDate + ": " + GetDate(DateTime.Now, words.Type));
                head.Add(words.NewLine);
                head.Add(words.NextLine);
            }
            var personIds = bills.Select(m => m.fk_person_bill_id).Distinct();
            int counter = 0;
            foreach (var personId in personIds)
            {
                var person = await personRepo.Read(personId);
                counter++;
                // "~n" is a placeholder. With addSex it becomes the Man, Woman or NoSex word, and
                // otherwise it is removed, which leaves a double space between the bill word and
                // the name.
                string personTitle = $"{counter}- {words.Bill} ~n {person.Name}";
                if (addSex)
                {
                    string sex = person.Sex == Sex.Man ? (words.Man) : (words.Woman);
                    // Unknown is checked after the Man/Woman choice and overrides it.
                    if (person.Sex == Sex.Unknown)
                        sex = words.NoSex;
                    personTitle = personTitle.Replace("~n", sex);
                }
                else
                    personTitle = personTitle.Replace("~n", "");
                head.Add(personTitle);
                var personBills = bills.Where(m => m.fk_person_bill_id == personId).ToList();
                var billGroupsId = bills.Select(m => m.fk_billGroup_bill_id).Distinct().ToList();
                // The count includes paid bills even when addPaied hides them from the listing
                // below.
                head.Add($"{words.CountOfBills}: {personBills.Count}");
                head.Add(words.NextLine);
                int counter2 = 0;

                foreach (var gBillId in billGroupsId)
                {
                    BillGroup billParts = await goupRepo.Read(personId, gBillId);
                    if (billParts != null)
                    {
                        head.Add("- " + words.PartName + ": " + billParts.Title);
                        head.Add(words.NewPart);

                        // With addPaied false, paid bills are dropped here, so they are missing
                        // from the group listing and from the group's totals.
                        var gBills = addPaied ? personBills.Where(m => m.fk_billGroup_bill_id == gBillId).ToList() : personBills.Where(m => m.fk_billGroup_bill_id == gBillId && m.IsPaied == false).ToList();
                        foreach (var bill in gBills)
                        {
                            counter2++;
                            string dateText = addDate ? " (" + GetDate(bill.CreationTime, words.Type) + ")" : "";
                            head.Add($"{counter}.{counter2}- {bill.Title}{dateText}:");
                            head.Add(bill.GetSubTitle(typeRepo, words.Paid) ?? "");
                            head.Add(words.NewLine);
                        }

                        head.Add(words.TotalPrise + " " + billParts.Title + ": " +
                            await GetTotal(typeRepo, gBills, finalType));

                        var totalPaid = gBills.Where(m => m.IsPaied == true).ToList();
                        // Paid and Rest lines appear only when at least one bill of the group is
                        // paid. Rest then covers the unpaid bills of the same group.
                        if (totalPaid.Count > 0)
                        {
                            head.Add(words.Paid + ": " +
                                    await GetTotal(typeRepo, totalPaid, finalType));

                            var totalNotPaied = gBills.Where(m => m.IsPaied == false).ToList();
                            head.Add(words.Rest + ": " +
                                await GetTotal(typeRepo, totalNotPaied, finalType));
                        }
                        head.Add(words.NextLine);
                    }

                }
                // A per-person total is added only when the person's bills span more than one
                // group. It overwrites the trailing NextLine of the last group with EndPay, and
                // unlike the group totals it counts paid bills even when addPaied is false.
                if (personBills.Select(m => m.fk_billGroup_bill_id).Distinct().Count() > 1)
                {
                    head[head.Count() - 1] = words.EndPay;
                    head.Add(words.TotalPrise + " " + person.Name + ": " +
                        await GetTotal(typeRepo, personBills, finalType));
                    var totalPaid = personBills.Where(m => m.IsPaied == true).ToList();
                    if (totalPaid.Count > 0)
                    {
                        head.Add(words.Paid + ": " + await GetTotal(typeRepo, totalPaid, finalType));

                        var totalNotPaied = personBills.Where(m => m.IsPaied == false).ToList();
                        head.Add(words.Rest + ": " +
                            await GetTotal(typeRepo, totalNotPaied, finalType));
                    }
                    head.Add(words.NextLine);
                }

                // Separator lines between people. They are added after every person, including the
                // last one.
                if (personIds.Count() > 1)
                {
                    head.Add(words.NewLine);
                    head.Add(words.NextLine);
                }
            }
            if (personIds.Count() > 1)
            {

                //remove additional Empty Rows
                head.RemoveAt(head.Count - 1);
                head.RemoveAt(head.Count - 1);

                // The grand total over every bill, paid ones included, follows the EndPay marker.
                // It relies on the two separator lines above having been removed first.
                head.Add(words.EndPay);
                head.Add(words.TotalPrise + " " + words.Bill + ": " + await GetTotal(typeRepo, bills, finalType));
                var totalPaid = bills.Where(m => m.IsPaied == true).ToList();
                if (totalPaid.Count > 0)
                {
                    head.Add(words.Paid + ": " + await GetTotal(typeRepo, totalPaid, finalType));
                    var totalNotPaied = bills.Where(m => m.IsPaied == false).ToList();
                    head.Add(words.Rest + ": " +
                        await GetTotal(typeRepo, totalNotPaied, finalType));
                }
            }
            return String.Join(Environment.NewLine, head);
        }



        /// <summary>
        /// For "Per", the date is converted to the Persian calendar and printed as day/month/year
        /// without zero padding. Any other type uses the Gregorian datePattern.
        /// </summary>
        private static string GetDate(DateTime date, string type)
        {
            if (type == "Per")
            {
                var pc = new PersianCalendar();

                return $"{pc.GetDayOfMonth(date)}/{pc.GetMonth(date)}/{pc.GetYear(date)}";
            }
            return date.ToString(datePattern);
        }

        /// <summary>
        /// Returns "0" for a null or empty list, a null repo or a null finalType. Otherwise it
        /// gives one part per currency, joined by " , ". For example, 100 in the final currency
        /// plus 50 in another currency that converts to 200 gives "100 A , 50 B =&gt; 200.00 F ,
        /// ==&gt; 300.00 F", where the exact number format depends on the current culture.
        /// </summary>
        private async static Task<string> GetTotal(MoneyTypeRepo typeRepo, List<Bill> bills, MoneyType finalType)
        {

            if (bills?.Count > 0 && typeRepo != null && finalType != null)
            {
                List<string> total = new List<string>();
                var typeBills = bills.Select(m => m.fk_moneyType_bill_id).Distinct().ToList();
                double finalPrise = 0;
                foreach (var type in typeBills)
                {
                    // Each currency's sum uses the final price after discount, not the raw price.
                    var sum = bills.Where(m => m.fk_moneyType_bill_id == type).Sum(m => m.GetFinalPrice());
                    var typeModel = await typeRepo.Read(type);
                    string final = "";
                    if (finalType.Id != type)
                    {
                        double fpri = ConstProps.GetConvertPrise(sum, type, finalType.Id);
                        finalPrise += fpri;
                        final = " => " + fpri.ToString("N") + " " + finalType.Name;
                    }
                    else
                        finalPrise += sum;
                    total.Add($"{sum} {typeModel?.Name}{final}");
                }
                // The converted grand total is appended only when more than one currency occurs,
                // because with a single currency the one part already states it.
                if (typeBills.Count > 1)

                    total.Add(" ==> " + finalPrise.ToString("N") + " " + finalType.Name);
                return String.Join(" , ", total);
            }
            return "0";
        }
        /// <summary>
        /// Computes the same per-currency sums and conversion as GetTotal, but synchronously and as
        /// separate HTML pieces. Every out value stays an empty string when the input is empty or a
        /// required argument is null.
        /// </summary>
        private static void GetTotalHtml(MoneyTypeRepo typeRepo, List<Bill> bills, MoneyType finalType, int totalSpan, out string firstPrise, out string allPrise, out string allRows, out string otherDetails, out string color)
        {
            firstPrise = "";
            allPrise = "";
            allRows = "";
            otherDetails = "";
            color = "";
            if (bills?.Count > 0 && typeRepo != null && finalType != null)
            {
                List<string> total = new List<string>();
                var typeBills = bills.Select(m => m.fk_moneyType_bill_id).Distinct().ToList();
                double finalPrise = 0;
                foreach (var type in typeBills)
                {
                    var sum = bills.Where(m => m.fk_moneyType_bill_id == type).Sum(m => m.GetFinalPrice());
                    var typeModel = typeRepo.Read(type).Result;
                    if (finalType.Id != type)
                    {
                        double fpri = ConstProps.GetConvertPrise(sum, type, finalType.Id);
                        finalPrise += fpri;
                    }
                    else
                        finalPrise += sum;
                    total.Add($"{sum.ToString("N")}{typeModel?.Name}");
                }

                // All currency subtotals after the first become their own rows spanning totalSpan
                // columns, and the first one is returned separately as firstPrise.
                otherDetails = String.Join("", total.Skip(1).Select(m =>
                                    $"<tr><td colspan=\"{totalSpan}\">{m}</td></tr>"));
                firstPrise = (total.FirstOrDefault()) ?? "0";

                // The number of distinct currencies, given to the template as a row count.
                allRows = typeBills.Count().ToString();
                allPrise = finalPrise.ToString("N") + finalType.Name;

                // Positive totals are green and negative ones red. A total of exactly zero leaves
                // color empty.
                if (finalPrise > 0)
                    color = "green";
                else if (finalPrise < 0)
                    color = "red";
            }
        }


    }
}
