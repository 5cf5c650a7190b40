/*
 * Static helpers for lists of CountsSequence: copying, merging by id, checking that two sequences
 * share a timeline, and collapsing sequences into per-direction sums. Summing handles "in"
 * sequences (m_isIn true) and "out" sequences separately. It copies the first of each kind and
 * adds the others' counters element by element, throwing ApplicationException when dates, counter
 * length or step disagree. SumList and SumListByDays replace the caller's list through ref.
 */
using System;
using System.Collections.Generic;
using StatisticsGraphicsBusiness;

namespace StatisticsGraphics
{
    public class SequenceProcessor
    {        
        /// <summary>
        /// Returns a new list in the same order, holding a CreateCopyWithSameID copy of each
        /// element.
        /// </summary>
        public static List<CountsSequence> GetFullCopy(List<CountsSequence> src)
        {
            Int32 i;
            List<CountsSequence> dest = null;


            dest = new List<CountsSequence>();

            for (i = 0; i < src.Count; i++)
            {
                dest.Add(CountsSequence.CreateCopyWithSameID(src[i]));
            }

            return dest;
        }

        /// <summary>
        /// Appends a copy of each source item whose m_id is not yet in dest. Items added earlier in
        /// the same call are also checked, so src ids [1,2,2] with dest [1] leave dest as [1,2].
        /// </summary>
        public static void AppendUniqueItems(
            List<CountsSequence> src,
            ref List<CountsSequence> dest)    
        {
            for (Int32 i = 0; i < src.Count; i++)
            {
                Boolean isAlreadyPresent = false; 


                for (Int32 j = 0; j < dest.Count; j++)
                {
                    if (src[i].m_id == dest[j].m_id)
                    {
                        isAlreadyPresent = true;
                        break;
                    }
                }

                if (!isAlreadyPresent)
                {
                    dest.Add(CountsSequence.CreateCopyWithSameID(src[i]));
                }
            }
        }
        
        /// <summary>
        /// True only when both counter lists are non-null, have the same length and share the same
        /// m_stepv. Dates are not compared here; CheckSumPossibility adds that check.
        /// </summary>
        public static Boolean CheckTimelineIdentity(
            CountsSequence seq1, CountsSequence seq2)    
        {
            Boolean isValid = false;
            Boolean isCountsNotNull = false;
            Boolean isCountsSizesSame = false;
            Boolean isStepVariantSame = false;
             
             
            if ((seq1.m_counters != null) && (seq2.m_counters != null))
            {
                isCountsNotNull = true;
            }

            if (!isCountsNotNull)
            {
                isValid = false;
            }
            else
            {
                if ((seq1.m_counters != null) && (seq1.m_counters.Count == seq2.m_counters.Count))
                {
                    isCountsSizesSame = true;
                }
                    
                if (!isCountsSizesSame)
                {
                     isValid = false;
                }
                else
                {
                    if (seq1.m_stepv == seq2.m_stepv)
                    {
                        isStepVariantSame = true;
                    }

                    if (!isStepVariantSame)
                    {
                        isValid = false;
                    }
                    else
                    {
                        isValid = true;
                    }
                }
            }            
            
            return isValid;
        }
        
        /// <summary>
        /// The result holds at most two items, the "in" sum first and then the "out" sum. A
        /// direction with no sequences is left out, so an empty input gives an empty list.
        /// </summary>
        public static void SumList(ref List<CountsSequence> seqList)
        {
            List<CountsSequence> sumList = null;
            CountsSequence inSeq, outSeq = null;

            sumList = new List<CountsSequence>();

            inSeq = SumSequences(ref seqList, true);
            outSeq = SumSequences(ref seqList, false);

            if (inSeq != null)
            {
                sumList.Add(inSeq);
            }

            if (outSeq != null)
            {
                sumList.Add(outSeq);
            }

            seqList = sumList;
        }

        /// <summary>
        /// For each date, moves every sequence whose m_startDate exactly equals that date out of
        /// seqList, sums those sequences, and appends the sums. Sequences matching no date are
        /// dropped. A repeated date finds nothing the second time, because its matches were already
        /// removed. For example, dates [D1,D2] with in D1, out D1 and in D2 give [in D1, out D1, in
        /// D2].
        /// </summary>
        public static void SumListByDays(ref List<CountsSequence> seqList,
            List<DateTime> dateList)
        {
            Int32 i, j, k;

            List<CountsSequence> daySeqList, daySumList = null; 

            daySeqList = null;

            daySumList = new List<CountsSequence>();
            
            for (i = 0; i < dateList.Count; i++)
            {
                daySeqList = new List<CountsSequence>();

                for (j = 0; j < seqList.Count; j++)
                {
                    if (dateList[i].CompareTo(seqList[j].m_startDate) == 0)
                    {
                        daySeqList.Add(
                            CountsSequence.CreateCopyWithUniqueID(seqList[j]));
                        seqList.RemoveAt(j);
                        // because after deleting the item we step to the next item 
                        // and it equals to j + 1
                        j--;
                    }
                }
                
                SumList(ref daySeqList);
                for (k = 0; k < daySeqList.Count; k++)
                {
                    daySumList.Add(CountsSequence.CreateCopyWithUniqueID(daySeqList[k]));
                }                
            }
            seqList = daySumList;
        }
        
        /// <summary>
        /// Two sequences can be summed only if their start dates, finish dates and timelines all
        /// match.
        /// </summary>
        private static Boolean CheckSumPossibility(CountsSequence seq1, CountsSequence seq2)
        {
            Boolean isValid = false;
            Boolean isDatesSame = false;

            
            if ((seq1.m_startDate.CompareTo(seq2.m_startDate) == 0) &&
                (seq1.m_finishDate.CompareTo(seq2.m_finishDate) == 0))
            {
                isDatesSame = true;
            }
             
            if (!isDatesSame)
            {
                isValid = false;
            }
            else
            {
                isValid = CheckTimelineIdentity(seq1, seq2);
            } 

            return isValid;
        }
        
        /// <summary>
        /// The first sequence of the requested direction is copied with a unique id and becomes the
        /// accumulator, so the input sequences stay unchanged. For example, counters [1,2] and
        /// [3,4] give [4,6]. Returns null when no sequence has that direction.
        /// </summary>
        private static CountsSequence SumSequences(
            ref List<CountsSequence> seqList, Boolean isIn)
        {
            CountsSequence seqRes = null;

            for (Int32 i = 0; i < seqList.Count; i++)
            {
                if (seqList[i].m_isIn == isIn)
                {
                    if (seqRes == null)
                    {
                        seqRes = CountsSequence.CreateCopyWithUniqueID(seqList[i]);
                    }
                    else
                    {
                        if (!CheckSumPossibility(seqRes, seqList[i]))
                        {
                            throw new ApplicationException(
                                "Unable to sum CountsSequence");
                        }

                        if (seqList[i].m_counters != null)
                        {
                            for (Int32 j = 0; j < seqRes.m_counters.Count; j++)
                            {
                                seqRes.m_counters[j] =
                                    seqRes.m_counters[j] + seqList[i].m_counters[j];
                            }
                        }
                    }
                }
            }

            return seqRes;
        }


        
    }
}
