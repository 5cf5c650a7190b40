/*
 * Groups filtered passages by year or by hour and turns each group into a QueryGroupingItem
 * holding a key and incoming and outgoing counts. GroupPassages picks the grouping. Year groups
 * are always summed inside a written query. Hour groups go to SelectAgregationFunc, which builds
 * the same projection as an expression tree so the aggregate named by yType can be chosen at run
 * time. Aggregate finds that Enumerable method by reflection, and PassageCount supplies the
 * per-passage count it is applied to. In both paths a mask holding a 0 switches the counts from
 * the passage totals to a weighted sum of 27 height classes.
 */
using StatisticsGraphicsBusiness;
using StatisticsGraphicsInfrastructure.Mappings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace StatisticsGraphicsInfrastructure
{
    public partial class DBAccess : IDataAccess
    {
        /// <summary>
        /// Both branches materialise their results with ToList. HeightsMask must hold boxed ints,
        /// because each entry is unboxed with an (int) cast. When a 0 is present, its first 27
        /// entries are read as per-class weights.
        /// </summary>
        internal IEnumerable<QueryGroupingItem> GroupPassages(IQueryable<Passage> filteredHours, axisXType xType, axisYType yType, ArrayList HeightsMask)
        {
            switch (xType)
            {
                case axisXType.Year:
                    {
                        // A mask with no 0 entry never has its weights used, and the totals are
                        // summed instead. With a 0, each class sum is multiplied by its entry. For
                        // example, with a mask of 1, 0, 1, 0 and so on, classes 80-85 and 91-95
                        // are counted and 86-90 adds nothing.
                        if (HeightsMask.Contains(0))
                        {
                            // Sums each height class over the year's passages and then weights it.
                            // yType plays no part here, so year groups are always summed.
                            var yearsGroups = filteredHours
                                .GroupBy(p => p.Year)
                                .Select(gr => new QueryGroupingItem()
                                {
                                    Key = gr.Key,
                                    Incoming = gr.Sum(p => p.Heights.I80_85) * (int)HeightsMask[0]
                                        + gr.Sum(p => p.Heights.I86_90) * (int)HeightsMask[1]
                                        + gr.Sum(p => p.Heights.I91_95) * (int)HeightsMask[2]
                                        + gr.Sum(p => p.Heights.I96_100) * (int)HeightsMask[3]
                                        + gr.Sum(p => p.Heights.I101_105) * (int)HeightsMask[4]
                                        + gr.Sum(p => p.Heights.I106_110) * (int)HeightsMask[5]
                                        + gr.Sum(p => p.Heights.I111_115) * (int)HeightsMask[6]
                                        + gr.Sum(p => p.Heights.I116_120) * (int)HeightsMask[7]
                                        + gr.Sum(p => p.Heights.I121_125) * (int)HeightsMask[8]
                                        + gr.Sum(p => p.Heights.I126_130) * (int)HeightsMask[9]
                                        + gr.Sum(p => p.Heights.I131_135) * (int)HeightsMask[10]
                                        + gr.Sum(p => p.Heights.I136_140) * (int)HeightsMask[11]
                                        + gr.Sum(p => p.Heights.I141_145) * (int)HeightsMask[12]
                                        + gr.Sum(p => p.Heights.I146_150) * (int)HeightsMask[13]
                                        + gr.Sum(p => p.Heights.I151_155) * (int)HeightsMask[14]
                                        + gr.Sum(p => p.Heights.I156_160) * (int)HeightsMask[15]
                                        + gr.Sum(p => p.Heights.I161_165) * (int)HeightsMask[16]
                                        + gr.Sum(p => p.Heights.I166_170) * (int)HeightsMask[17]
                                        + gr.Sum(p => p.Heights.I171_175) * (int)HeightsMask[18]
                                        + gr.Sum(p => p.Heights.I176_180) * (int)HeightsMask[19]
                                        + gr.Sum(p => p.Heights.I181_185) * (int)HeightsMask[20]
                                        + gr.Sum(p => p.Heights.I186_190) * (int)HeightsMask[21]
                                        + gr.Sum(p => p.Heights.I191_195) * (int)HeightsMask[22]
                                        + gr.Sum(p => p.Heights.I196_200) * (int)HeightsMask[23]
                                        + gr.Sum(p => p.Heights.I201_205) * (int)HeightsMask[24]
                                        + gr.Sum(p => p.Heights.I206_210) * (int)HeightsMask[25]
                                        + gr.Sum(p => p.Heights.I211_215) * (int)HeightsMask[26],
                                    Outgoing = gr.Sum(p => p.Heights.O80_85) * (int)HeightsMask[0]
                                        + gr.Sum(p => p.Heights.O86_90) * (int)HeightsMask[1]
                                        + gr.Sum(p => p.Heights.O91_95) * (int)HeightsMask[2]
                                        + gr.Sum(p => p.Heights.O96_100) * (int)HeightsMask[3]
                                        + gr.Sum(p => p.Heights.O101_105) * (int)HeightsMask[4]
                                        + gr.Sum(p => p.Heights.O106_110) * (int)HeightsMask[5]
                                        + gr.Sum(p => p.Heights.O111_115) * (int)HeightsMask[6]
                                        + gr.Sum(p => p.Heights.O116_120) * (int)HeightsMask[7]
                                        + gr.Sum(p => p.Heights.O121_125) * (int)HeightsMask[8]
                                        + gr.Sum(p => p.Heights.O126_130) * (int)HeightsMask[9]
                                        + gr.Sum(p => p.Heights.O131_135) * (int)HeightsMask[10]
                                        + gr.Sum(p => p.Heights.O136_140) * (int)HeightsMask[11]
                                        + gr.Sum(p => p.Heights.O141_145) * (int)HeightsMask[12]
                                        + gr.Sum(p => p.Heights.O146_150) * (int)HeightsMask[13]
                                        + gr.Sum(p => p.Heights.O151_155) * (int)HeightsMask[14]
                                        + gr.Sum(p => p.Heights.O156_160) * (int)HeightsMask[15]
                                        + gr.Sum(p => p.Heights.O161_165) * (int)HeightsMask[16]
                                        + gr.Sum(p => p.Heights.O166_170) * (int)HeightsMask[17]
                                        + gr.Sum(p => p.Heights.O171_175) * (int)HeightsMask[18]
                                        + gr.Sum(p => p.Heights.O176_180) * (int)HeightsMask[19]
                                        + gr.Sum(p => p.Heights.O181_185) * (int)HeightsMask[20]
                                        + gr.Sum(p => p.Heights.O186_190) * (int)HeightsMask[21]
                                        + gr.Sum(p => p.Heights.O191_195) * (int)HeightsMask[22]
                                        + gr.Sum(p => p.Heights.O196_200) * (int)HeightsMask[23]
                                        + gr.Sum(p => p.Heights.O201_205) * (int)HeightsMask[24]
                                        + gr.Sum(p => p.Heights.O206_210) * (int)HeightsMask[25]
                                        + gr.Sum(p => p.Heights.O211_215) * (int)HeightsMask[26]
                                });
                            return yearsGroups.ToList();
                        }
                        // Reached only when the mask has no 0 entry.
                        var yearsGroup = filteredHours
                            .GroupBy(p => p.Year)
                            .Select(gr => new QueryGroupingItem()
                            {
                                Key = gr.Key,
                                Incoming = gr.Sum(p => p.Incoming),
                                Outgoing = gr.Sum(p => p.Outgoing)
                            });
                        return yearsGroup.ToList();
                    }
                case axisXType.Hour:
                    // Hour groups go through the expression-tree path, which is the only path that
                    // honours yType.
                    var hourGroups = filteredHours.GroupBy(p => p.Hour);
                    return SelectAgregationFunc(hourGroups, yType, HeightsMask);
            }

            // Reached for any xType other than Year and Hour.
            throw new ArgumentException();
        }

        /// <summary>
        /// One item per hour key: the Sum, Avg, Min or Max over the hour's passages of their counts.
        /// A 0 entry in the mask makes a passage count the weighted sum of its height classes, as
        /// in the Year branch of GroupPassages.
        /// </summary>
        private IEnumerable<QueryGroupingItem> SelectAgregationFunc(IQueryable<IGrouping<int, Passage>> groups, axisYType yType, ArrayList HeightsMask)
        {
            // Builds gr => new QueryGroupingItem { Key = gr.Key, Incoming = Agg(gr, count),
            // Outgoing = Agg(gr, count) } by hand. The aggregate method depends on yType, so it
            // cannot be written as one fixed lambda.
            ParameterExpression gr = Expression.Parameter(typeof(IGrouping<int, Passage>), "gr");
            // Expression.Bind checks types when the tree is built. Incoming and Outgoing must
            // therefore accept the double that Aggregate returns, and Key must accept the int
            // group key.
            var item = Expression.MemberInit(Expression.New(typeof(QueryGroupingItem)),
                Expression.Bind(typeof(QueryGroupingItem).GetProperty("Key"), Expression.Property(gr, "Key")),
                Expression.Bind(typeof(QueryGroupingItem).GetProperty("Incoming"), Aggregate(gr, yType, PassageCount("Incoming", "I", HeightsMask))),
                Expression.Bind(typeof(QueryGroupingItem).GetProperty("Outgoing"), Aggregate(gr, yType, PassageCount("Outgoing", "O", HeightsMask))));
            // ToList runs the query while its session is still open.
            return groups.Select(Expression.Lambda<Func<IGrouping<int, Passage>, QueryGroupingItem>>(item, gr)).ToList();
        }

        /// <summary>
        /// Returns a call such as Enumerable.Max&lt;Passage&gt;(gr, count) converted to double. For
        /// example, yType Max with count p =&gt; p.Incoming gives (double)gr.Max(p =&gt;
        /// p.Incoming). The count lambda is passed as an argument node, so it stays an expression
        /// inside the tree rather than a compiled delegate.
        /// </summary>
        private static Expression Aggregate(ParameterExpression gr, axisYType yType, Expression<Func<Passage, int>> count)
        {
            // Enumerable names the mean Average while the enum says Avg. Every other value is used
            // by its own name, so it must match an Enumerable method name exactly.
            string name = (yType == axisYType.Avg) ? "Average" : yType.ToString();
            // Keeps only the overload with one type parameter and a Func<TSource, int> selector,
            // which excludes the nullable, other-numeric and two-type-parameter forms. Single
            // throws if no method, or more than one, matches.
            MethodInfo method = typeof(Enumerable).GetMethods().Single(m => m.Name == name && m.GetGenericArguments().Length == 1
                && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType == typeof(Func<,>).MakeGenericType(m.GetGenericArguments()[0], typeof(int)));
            // Int averages already come back as double, while Sum, Min and Max return int. The
            // Convert gives every aggregate the same type.
            return Expression.Convert(Expression.Call(method.MakeGenericMethod(typeof(Passage)), gr, count), typeof(double));
        }

        /// <summary>
        /// The passage's total, or, with a 0 in the mask, Σ class × mask entry over the 27 height
        /// classes 80-85, 86-90 ... 211-215 of the given direction ("I" or "O").
        /// </summary>
        private static Expression<Func<Passage, int>> PassageCount(string total, string direction, ArrayList HeightsMask)
        {
            // The same parameter object is used in the body and in the lambda, which lets the body
            // refer to the lambda's argument.
            ParameterExpression p = Expression.Parameter(typeof(Passage), "p");
            // Without a 0 in the mask, the weights are ignored and the count is simply the named
            // total property, e.g. p => p.Incoming.
            if (!HeightsMask.Contains(0))
                return Expression.Lambda<Func<Passage, int>>(Expression.Property(p, total), p);

            // sum starts null, so the first band becomes the whole expression and later bands are
            // added onto a left-nested chain.
            Expression sum = null;
            int begin = 80;
            for (int i = 0; i < 27; i++)
            {
                // The first class, 80-85, is six values wide, and every later one is five wide:
                // 86-90, 91-95 and so on. At i = 26, begin is 86 + 25×5 = 211, which gives
                // 211_215. The built name, e.g. I86_90, must be a property of Heights, or
                // Expression.Property throws.
                int end = (begin == 80) ? begin + 5 : begin + 4;
                // The mask entry is copied into a constant when the tree is built, so later
                // changes to the list do not affect this expression.
                Expression band = Expression.Multiply(Expression.Property(Expression.Property(p, "Heights"), direction + begin + "_" + end), Expression.Constant((int)HeightsMask[i]));
                sum = (sum == null) ? band : Expression.Add(sum, band);
                // The next class starts one past this end.
                begin = end + 1;
            }
            // The result is, for example, p => p.Heights.I80_85 * m0 + p.Heights.I86_90 * m1 + ...
            // + p.Heights.I211_215 * m26.
            return Expression.Lambda<Func<Passage, int>>(sum, p);
        }
    }
}
