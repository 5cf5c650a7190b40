/*
 * Finds the Heights row linked to a passage, or builds a new one that is not saved here. Both
 * overloads look up by passage ID first. When a row exists, they return it unchanged and ignore
 * the counts passed in, so they never merge or overwrite stored values. The first overload takes
 * the 54 counts by position, the second copies them from another Heights object.
 */
using System.Linq;
using StatisticsGraphicsInfrastructure.Mappings;

namespace StatisticsGraphicsInfrastructure
{
  public class HeightsService
  {
    private Repository<Heights> repository;

    public HeightsService(Repository<Heights> repository)
    {
      this.repository = repository;
    }
    
    #region Getting heights of passage
    /// <summary>
    /// Matches on the passage's ID rather than the object, so a passage loaded in another session
    /// still finds its row; with several rows for one passage, the first the query returns wins.
    /// </summary>
    public Heights GetHeightsFor(Passage pass)
    {
      return repository.GetEntities().Where(e => e.Passage.ID == pass.ID).FirstOrDefault();
    }
    #endregion Getting heights of passage

    #region Create heights passege or retrieve old

    public Heights NewOrRetireve(Passage pass, int h1, int h2, int h3, int h4, int h5, int h6, int h7, int h8, int h9, int h10, int h11, int h12, int h13, int h14, int h15, int h16, int h17, int h18, int h19, int h20, int h21, int h22, int h23, int h24, int h25, int h26, int h27, int h28, int h29, int h30, int h31, int h32, int h33, int h34, int h35, int h36, int h37, int h38, int h39, int h40, int h41, int h42, int h43, int h44, int h45, int h46, int h47, int h48, int h49, int h50, int h51, int h52, int h53, int h54)
    {
      var heights = GetHeightsFor(pass);

      // A new Heights is returned with its Id at the default and is stored only when a caller
      // saves it through a repository.
      return heights  ?? new Heights { 
                                        Passage = pass,
                                        I80_85 = h1, I86_90 = h2, I91_95 = h3, I96_100 = h4, 
                                        I101_105 = h5, I106_110 = h6, I111_115 = h7, I116_120 = h8, 
                                        I121_125 = h9, I126_130 = h10, I131_135 = h11, I136_140 = h12, 
                                        I141_145 = h13, I146_150 = h14, I151_155 = h15, I156_160 = h16, 
                                        I161_165 = h17, I166_170 = h18, I171_175 = h19, I176_180 = h20, 
                                        I181_185 = h21, I186_190 = h22, I191_195 = h23, I196_200 = h24, 
                                        I201_205 = h25,I206_210 = h26, I211_215 = h27,
                    
                                        O80_85 = h28, O86_90 = h29, O91_95 = h30, O96_100 = h31, 
                                        O101_105 = h32, O106_110 = h33, O111_115 = h34, O116_120 = h35, 
                                        O121_125 = h36, O126_130 = h37, O131_135 = h38, O136_140 = h39, 
                                        O141_145 = h40, O146_150 = h41, O151_155 = h42, O156_160 = h43, 
                                        O161_165 = h44, O166_170 = h45, O171_175 = h46, O176_180 = h47, 
                                        O181_185 = h48, O186_190 = h49, O191_195 = h50, O196_200 = h51, 
                                        O201_205 = h52, O206_210 = h53, O211_215 = h54
                                      };
    }

    /// <summary>
    /// Builds a copy of _heights field by field, keeping its Passage reference but not its Id, so
    /// the result is a new object even when _heights itself was loaded; a null _heights throws when
    /// its Passage is read.
    /// </summary>
    public Heights NewOrRetireve(Heights _heights)
    {
      var heights = GetHeightsFor(_heights.Passage);

      return heights ?? new Heights
                        {
                          Passage = _heights.Passage,
                          I80_85 = _heights.I80_85, I86_90 = _heights.I86_90, I91_95 = _heights.I91_95, I96_100 = _heights.I96_100,
                          I101_105 = _heights.I101_105, I106_110 = _heights.I106_110, I111_115 = _heights.I111_115, I116_120 = _heights.I116_120,
                          I121_125 = _heights.I121_125, I126_130 = _heights.I126_130, I131_135 = _heights.I131_135, I136_140 = _heights.I136_140,
                          I141_145 = _heights.I141_145, I146_150 = _heights.I146_150,
                          I151_155 = _heights.I151_155, I156_160 = _heights.I156_160, I161_165 = _heights.I161_165, I166_170 = _heights.I166_170,
                          I171_175 = _heights.I171_175, I176_180 = _heights.I176_180, I181_185 = _heights.I181_185, I186_190 = _heights.I186_190,
                          I191_195 = _heights.I191_195, I196_200 = _heights.I196_200, I201_205 = _heights.I201_205, I206_210 = _heights.I206_210,
                          I211_215 = _heights.I211_215,

                          O80_85 = _heights.O80_85, O86_90 = _heights.O86_90, O91_95 = _heights.O91_95, O96_100 = _heights.O96_100, 
                          O101_105 = _heights.O101_105, O106_110 = _heights.O106_110, O111_115 = _heights.O111_115, O116_120 = _heights.O116_120, 
                          O121_125 = _heights.O121_125, O126_130 = _heights.O126_130, O131_135 = _heights.O131_135, O136_140 = _heights.O136_140, 
                          O141_145 = _heights.O141_145, O146_150 = _heights.O146_150,
                          O151_155 = _heights.O151_155, O156_160 = _heights.O156_160, O161_165 = _heights.O161_165, O166_170 = _heights.O166_170,
                          O171_175 = _heights.O171_175, O176_180 = _heights.O176_180, O181_185 = _heights.O181_185, O186_190 = _heights.O186_190, 
                          O191_195 = _heights.O191_195, O196_200 = _heights.O196_200, O201_205 = _heights.O201_205, O206_210 = _heights.O206_210,
                          O211_215 = _heights.O211_215
                        };
    }

    
    #endregion Create heights passege or retrieve old
  }
}
