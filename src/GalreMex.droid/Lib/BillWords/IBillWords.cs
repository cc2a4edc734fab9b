/*
 * Defines the read-only text labels a bill is built from. EnBill and PerBill implement it, so
 * swapping the implementation changes the bill's language, and Type tells which set is in use.
 */
using System;

namespace GalreMex.droid.Lib.BillWords
{
    public interface IBillWords
    {
        string Discount { get; }
		string ProgramingGroup { get; }
		string NextLine { get;  }
        string Type { get;  }
        string AppName { get;  }
        string CreateDate { get;  }
        /// <summary>
        /// In both implementations, NewLine, EndPay and NewPart hold divider strings rather than
        /// line breaks.
        /// </summary>
        string NewLine { get;  }
        string EndPay { get; }
        string NewPart { get;  }
        string Bill { get;  }
        string NoSex { get;  }
        string Man { get;  }
        string Woman { get;  }
        string Count { get;  }
        string CountOfBills { get; }
        string Paid { get; }
        string Date { get;  }
        string PartName { get; }
        string EachPrise { get; }
        string Prise { get; }
        string TotalPrise { get; }
        string Rest { get; }
    }
}
