/*
 * Collects Text Object Model constants from many unrelated groups into one int enum, so a single
 * number often has several names: 0 alone is False, ApplyNow, Move, NoSelection, End, None and
 * others. Because of this, a C# switch cannot list two equal-valued members as separate cases, and
 * ToString on a shared value may return any one of its names.
 */
using System;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Declarations of many Text Object Model (TOM) possible values.
  /// </summary>
  public enum tom : int
  {
    False = 0,

    /// <summary>
    /// True is -1, with all bits set, not 1, so a test for equality with 1 never matches it.
    /// </summary>
    True = -1,

    /// <summary>
    /// Undefined through Resume are consecutive sentinels from -9999999 up to -9999994, far below
    /// ordinary measurements.
    /// </summary>
    Undefined = -9999999,

    Toggle = -9999998,

    AutoColor = -9999997,

    Default = -9999996,

    Suspend = -9999995,

    Resume = -9999994,

    ApplyNow = 0,

    ApplyLater = 1,

    TrackParms = 2,

    CacheParms = 3,

    /// <summary>
    /// Forward is 1073741823, which is 0x3FFFFFFF or 2^30 - 1, and Backward is its exact negation.
    /// </summary>
    Backward = -1073741823,

    Forward = 1073741823,

    Move = 0,

    Extend = 1,

    NoSelection = 0,

    SelectionIP = 1,

    SelectionNormal = 2,

    SelectionFrame = 3,

    SelectionColumn = 4,

    SelectionRow = 5,

    SelectionBlock = 6,

    SelectionInlineShape = 7,

    SelectionShape = 8,

    SelStartActive = 1,

    SelAtEOL = 2,

    SelOvertype = 4,

    SelActive = 8,

    SelReplace = 16,

    End = 0,

    /// <summary>
    /// Start is bit 0x20 while End is 0, so End can only be recognised by the absence of that bit.
    /// </summary>
    Start = 32,

    CollapseEnd = 0,

    CollapseStart = 1,

    ClientCoord = 256,

    None = 0,

    Single = 1,

    Words = 2,

    Double = 3,

    Dotted = 4,

    Dash = 5,

    DashDot = 6,

    DashDotDot = 7,

    Wave = 8,

    Thick = 9,

    Hair = 10,

    LineSpaceSingle = 0,

    LineSpace1pt5 = 1,

    LineSpaceDouble = 2,

    LineSpaceAtLeast = 3,

    LineSpaceExactly = 4,

    LineSpaceMultiple = 5,

    AlignLeft = 0,

    AlignCenter = 1,

    AlignRight = 2,

    AlignJustify = 3,

    /// <summary>
    /// AlignDecimal and AlignInterWord both share the value 3 with AlignJustify.
    /// </summary>
    AlignDecimal = 3,

    AlignBar = 4,

    AlignInterWord = 3,

    AlignInterLetter = 4,

    AlignScaled = 5,

    AlignGlyphs = 6,

    AlignSnapGrid = 7,

    Spaces = 0,

    Dots = 1,

    Dashes = 2,

    Lines = 3,

    ThickLines = 4,

    Equals = 5,

    TabBack = -3,

    TabNext = -2,

    TabHere = -1,

    ListNone = 0,

    ListBullet = 1,

    ListNumberAsArabic = 2,

    ListNumberAsLCLetter = 3,

    ListNumberAsUCLetter = 4,

    ListNumberAsLCRoman = 5,

    ListNumberAsUCRoman = 6,

    ListNumberAsSequence = 7,

    /// <summary>
    /// The list punctuation values sit above the numbering styles: ListPlain 196608 is 0x30000,
    /// Parentheses plus Period, and ListNumberAsArabic | ListPeriod gives 131074.
    /// </summary>
    ListParentheses = 65536,

    ListPeriod = 131072,

    ListPlain = 196608,

    Character = 1,

    Word = 2,

    Sentence = 3,

    Paragraph = 4,

    Line = 5,

    Story = 6,

    Screen = 7,

    Section = 8,

    Column = 9,

    Row = 10,

    Window = 11,

    Cell = 12,

    CharFormat = 13,

    ParaFormat = 14,

    Table = 15,

    Object = 16,

    MatchWord = 2,

    MatchCase = 4,

    MatchPattern = 8,

    UnknownStory = 0,

    MainTextStory = 1,

    FootnotesStory = 2,

    EndnotesStory = 3,

    CommentsStory = 4,

    TextFrameStory = 5,

    EvenPagesHeaderStory = 6,

    PrimaryHeaderStory = 7,

    EvenPagesFooterStory = 8,

    PrimaryFooterStory = 9,

    FirstPageHeaderStory = 10,

    FirstPageFooterStory = 11,

    NoAnimation = 0,

    LasVegasLights = 1,

    BlinkingBackground = 2,

    SparkleText = 3,

    MarchingBlackAnts = 4,

    MarchingRedAnts = 5,

    Shimmer = 6,

    WipeDown = 7,

    WipeRight = 8,

    /// <summary>
    /// AnimationMax equals WipeRight, the highest animation value.
    /// </summary>
    AnimationMax = 8,

    LowerCase = 0,

    UpperCase = 1,

    TitleCase = 2,

    SentenceCase = 4,

    ToggleCase = 5,

    /// <summary>
    /// ReadOnly, ShareDenyRead and ShareDenyWrite are separate bits (0x100, 0x200, 0x400) that can
    /// be combined with one creation value.
    /// </summary>
    ReadOnly = 256,

    ShareDenyRead = 512,

    ShareDenyWrite = 1024,

    PasteFile = 4096,

    /// <summary>
    /// CreateNew through TruncateExisting step by 16 (0x10 to 0x50) within one field, so they are
    /// alternatives, not flags: OpenExisting 48 equals CreateNew | CreateAlways.
    /// </summary>
    CreateNew = 16,

    CreateAlways = 32,

    OpenExisting = 48,

    OpenAlways = 64,

    TruncateExisting = 80,

    RTF = 1,

    Text = 2,

    HTML = 3,

    WordDocument = 4,

    /// <summary>
    /// Each effect combines bit 0x80000000 with its own low bit, which makes it negative as an int:
    /// 0x80000001 is -2147483648 + 1, and Bold | Italic gives 0x80000003, which is -2147483645.
    /// </summary>
    Bold = -2147483647, //  0x80000001,

    Italic = -2147483646, //  0x80000002,

    Underline = -2147483644, //  0x80000004,

    Strikeout = -2147483640, //  0x80000008,

    Protected = -2147483632, //  0x80000010,

    Link = -2147483616, //  0x80000020,

    SmallCaps = -2147483584, //  0x80000040,

    AllCaps = -2147483520, //  0x80000080,

    Hidden = -2147483392, //  0x80000100,

    Outline = -2147483136, //  0x80000200,

    Shadow = -2147482624, //  0x80000400,

    Emboss = -2147481600, //  0x80000800,

    Imprint = -2147479552, //  0x80001000,

    Disabled = -2147475456, //  0x80002000,

    Revised = -2147467264, //  0x80004000

    NormalCaret = 0,

    KoreanBlockCaret = 1,

    IncludeInset = 1,

    IgnoreCurrentFont = 0,

    MatchFontCharset = 1,

    MatchFontSignature = 2,

    /// <summary>
    /// Charset is 0x80000000 alone, int.MinValue, the same high bit as the effects but with no low
    /// bit.
    /// </summary>
    Charset = -2147483648, //  0x80000000

    RE10Mode = 1,

    NoIME = 524288, //  0x00080000,

    SelfIME = 262144, //  0x00040000
  }
}
