// Stand-in for the Galileo host: answers every command with one of two sample fare replies.
using System;
using System.Linq;
using System.Threading;

namespace FQP {
    class FakeGalileo {
        /// <summary>
        /// Sends nothing anywhere: it waits 100 ms, then picks a fixed reply from the transaction
        /// text alone. A null Transaction throws a NullReferenceException at the Contains call.
        /// </summary>
        public string Send(string Transaction) {
            // Blocks the calling thread for 100 ms on every call, so callers always see a delay
            // before any reply.
            Thread.Sleep(100);
            // Any asterisk anywhere in the text selects the detail reply. Text without one, such
            // as "FQPCDGJFK", gets the fare list.
            if (Transaction.Contains("*")) {
                return detailReply();
            } else {
                return fqpReply();
            }
        }

        /// <summary>
        /// Returns the same multi-line fare list every time, with rows numbered 01 to 07 and a
        /// closing "&gt;" line. The verbatim string keeps the line breaks exactly as written.
        /// </summary>
        private string fqpReply() {
            return @">FQPCDGJFK+AF.PRG
*               FARE  (CZK)  *   PSGR DESC     *   TAX INFO
01 PFFW            232683          ADT             INCL TAX
02-PFFWFR          232683          ADT             INCL TAX
03 JFFW            154781          ADT             INCL TAX
04 CFFWCZ++        132863          ADT             INCL TAX
05 CFFW+           132532          ADT             INCL TAX
06 YFFW+HL+         80551          ADT             INCL TAX
07 Y2FFWFR          66003          ADT             INCL TAX
*  FLIGHT RESTRICTIONS APPLY
*  RATE USED IN EQU TOTAL IS BSR 1EUR - 27.605CZK
02.04.07 E  NON ENDO/
02.04.07 E  FARE RSTR COULD APPLY
*  LAST DATE TO PURCHASE TICKET: 21NOV13
*  E-TKT REQUIRED
*  TICKETING AGENCY 79YE
*  DEFAULT PLATING CARRIER AF
URL sample: http://sample-site.example
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
>";
        }

        /// <summary>
        /// Returns one fixed fare breakdown with tax and total lines, whichever fare row the
        /// transaction asked for.
        /// </summary>
        private string detailReply() {
            return @">FQPPRGJFK+DL

*             FARE  (CZK)   *   PSGR DESC     *     TAX INFO
04 CFFWCZ         81754         ADT                 INCL TAX


PRG DL NYC Q86.93 3740.73CFFWCZ NUC3827.66END ROE19.555

FARE  CZK       74850
TAX   CZK          565CZ        357US        104XA        145XY
                   114YC       5619YR
TOTAL CZK       81754


 PRG
 JFK CFFWCZ    ADT                         C      1PC
  E NON ENDO/
  E FARE RSTR COULD APPLY
  FLIGHT RESTRICTIONS APPLY
  LAST DATE TO PURCHASE TICKET: 25NOV13
  E-TKT REQUIRED
  TICKETING AGENCY 79YE
  DEFAULT PLATING CARRIER DL
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
 EXTRALINE
>";
        }
    }
}
