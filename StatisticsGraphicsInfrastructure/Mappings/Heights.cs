namespace StatisticsGraphicsInfrastructure.Mappings
{
  public class Heights
  {
    /// <summary>
    /// Spelled Id here, unlike the ID of the other entities, so queries and mappings must use this
    /// case.
    /// </summary>
    public virtual int Id { get; set; }

    /// <summary>
    /// Link to the owning passage; HeightsService finds a row by comparing this passage's ID.
    /// </summary>
    public virtual Passage Passage { get; set; }
    
    /// <summary>
    /// Suffixes run in steps of 5 up to 215, each with its own property; HeightsService fills them
    /// from h1 to h27 in this order.
    /// </summary>
    public virtual int I80_85 { get; set; }
    public virtual int I86_90 { get; set; }
    public virtual int I91_95 { get; set; }
    public virtual int I96_100 { get; set; }
    public virtual int I101_105 { get; set; }
    public virtual int I106_110 { get; set; }
    public virtual int I111_115 { get; set; }
    public virtual int I116_120 { get; set; }
    public virtual int I121_125 { get; set; }
    public virtual int I126_130 { get; set; }
    public virtual int I131_135 { get; set; }
    public virtual int I136_140 { get; set; }
    public virtual int I141_145 { get; set; }
    public virtual int I146_150 { get; set; }
    public virtual int I151_155 { get; set; }
    public virtual int I156_160 { get; set; }
    public virtual int I161_165 { get; set; }
    public virtual int I166_170 { get; set; }
    public virtual int I171_175 { get; set; }
    public virtual int I176_180 { get; set; }
    public virtual int I181_185 { get; set; }
    public virtual int I186_190 { get; set; }
    public virtual int I191_195 { get; set; }
    public virtual int I196_200 { get; set; }
    public virtual int I201_205 { get; set; }
    public virtual int I206_210 { get; set; }
    public virtual int I211_215 { get; set; }

    public virtual int O80_85 { get; set; }
    public virtual int O86_90 { get; set; }
    public virtual int O91_95 { get; set; }
    public virtual int O96_100 { get; set; }
    public virtual int O101_105 { get; set; }
    public virtual int O106_110 { get; set; }
    public virtual int O111_115 { get; set; }
    public virtual int O116_120 { get; set; }
    public virtual int O121_125 { get; set; }
    public virtual int O126_130 { get; set; }
    public virtual int O131_135 { get; set; }
    public virtual int O136_140 { get; set; }
    public virtual int O141_145 { get; set; }
    public virtual int O146_150 { get; set; }
    public virtual int O151_155 { get; set; }
    public virtual int O156_160 { get; set; }
    public virtual int O161_165 { get; set; }
    public virtual int O166_170 { get; set; }
    public virtual int O171_175 { get; set; }
    public virtual int O176_180 { get; set; }
    public virtual int O181_185 { get; set; }
    public virtual int O186_190 { get; set; }
    public virtual int O191_195 { get; set; }
    public virtual int O196_200 { get; set; }
    public virtual int O201_205 { get; set; }
    public virtual int O206_210 { get; set; }
    public virtual int O211_215 { get; set; }
  }
}
