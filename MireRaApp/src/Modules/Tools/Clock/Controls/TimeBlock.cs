/*
 * Draws a TimeSpan as LED-style clock text in a single GlyphRun, as hh:mm:ss when the hour
 * component is non-zero and as mm:ss otherwise. The constructor loads the embedded font once and
 * caches the em-relative advances of '0' and ':'. Each render scales these by FontSize and gives
 * every digit the advance of '0', so all digits take equal space and the text does not shift as
 * the time changes. Building the run also sets Width and Height, so the element sizes itself to
 * the text it just laid out.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace MireRa.Modules.Tools.Clock.Controls
{
	/// <summary>自定义的时间表。</summary>
	public sealed class TimeBlock : FrameworkElement
	{
		#region DependencyProperty 字段

		/// <summary>
		/// Shares TextElement.FontSize with inheritance, so a size set on an ancestor applies here;
		/// AffectsRender re-runs OnRender on change.
		/// </summary>
		public static readonly DependencyProperty FontSizeProperty = TextElement.FontSizeProperty.AddOwner
		(
			typeof(TimeBlock),
			new FrameworkPropertyMetadata
			(
				98.0,
				FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits
			)
		);

		public static readonly DependencyProperty ForegroundProperty = TextElement.ForegroundProperty.AddOwner
		(
			typeof(TimeBlock),
			new FrameworkPropertyMetadata
			(
				SystemColors.ControlTextBrush,
				FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits
			)
		);

		/// <summary>
		/// AffectsRender makes every Duration change redraw the text.
		/// </summary>
		public static readonly DependencyProperty DurationProperty = DependencyProperty.Register
		(
			"Duration",
			typeof(TimeSpan),
			typeof(TimeBlock),
			new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.AffectsRender)
		);

		/// <summary>
		/// Space added after every character and once before the first.
		/// </summary>
		public static readonly DependencyProperty CharacterSpacingProperty = DependencyProperty.Register
		(
			"CharacterSpacing",
			typeof(Double),
			typeof(TimeBlock),
			new FrameworkPropertyMetadata(9.0, FrameworkPropertyMetadataOptions.AffectsRender)
		);

		#endregion

		#region DependencyProperty 属性

		public Double FontSize
		{
			get { return (Double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public Brush Foreground
		{
			get { return (Brush)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}

		public TimeSpan Duration
		{
			get { return (TimeSpan)GetValue(DurationProperty); }
			set { SetValue(DurationProperty, value); }
		}

		public Double CharacterSpacing
		{
			get { return (Double)GetValue(CharacterSpacingProperty); }
			set { SetValue(CharacterSpacingProperty, value); }
		}

		#endregion

		#region 常量

		/// <summary>零字符。</summary>
		private const char CHAR_ZERO = '0';

		/// <summary>冒号。</summary>
		private const char CHAR_COLON = ':';

		/// <summary>字体名称。</summary>
		private const string FAMILY_NAME = "/MireRa.CommonUtils;component/FontFamily/#UniDreamLED";

		#endregion

		#region 字段

		private readonly GlyphTypeface glyphTypeface;

		/// <summary>以 0 开始的所有数字字符进紧宽度。</summary>
		private readonly Double advanceWidthWithZero;

		/// <summary>以 0 开始的所有数字字符进紧高度。</summary>
		private readonly Double advanceHeightWithZero;

		/// <summary>以冒号开始的所有伪体字符进紧宽度。</summary>
		private readonly Double advanceWidthWithColon;

		#endregion

		#region 构造函数

		/// <summary>初始化类型的新实例。</summary>
		/// <exception cref="Exception"><c>Exception</c>。</exception>
		public TimeBlock()
		{
			// Fills the readonly font fields; throws if the font cannot be loaded, so no instance
			// exists without it.
			Initialize(out glyphTypeface, out advanceWidthWithZero, out advanceHeightWithZero, out advanceWidthWithColon);
		}

		#endregion

		#region 重写函数

		/// <summary>渲染控件。</summary>
		protected override void OnRender(DrawingContext dc)
		{
			// Hours is the 0–23 hour component and days are not part of either format; 00:05:07
			// renders as 05:07 and 01:05:07 as 01:05:07.
			if (Duration.Hours != 0)
			{
				dc.DrawGlyphRun(Foreground, BuildGlyphRun(Duration.ToString(@"hh\:mm\:ss")));
			}
			else
			{
				dc.DrawGlyphRun(Foreground, BuildGlyphRun(Duration.ToString(@"mm\:ss")));
			}
		}

		#endregion

		#region 私有函数

		/// <summary>初始化控件。</summary>
		private void Initialize(out GlyphTypeface glyphTypeface, out Double advanceWidthWithZero, out Double advanceHeightWithZero, out Double advanceWidthWithColon)
		{
			//字体
			Typeface typeface = new Typeface
			(
				new FontFamily(new Uri("pack://application:,,,/MireRa.CommonUtils;component/FontFamily/#UniDreamLED"), FAMILY_NAME),
				FontStyles.Normal,
				FontWeights.Normal,
				FontStretches.Normal
			);

			//字体类型
			if (!typeface.TryGetGlyphTypeface(out glyphTypeface) || glyphTypeface == null)
			{
				// Without a GlyphTypeface there are no glyph indices or advances to build a run
				// from.
				throw new Exception("字体“UniDreamLED”已损坏。");
			}

			//缓存字符进紧宽度
			advanceWidthWithZero = glyphTypeface.AdvanceWidths[glyphTypeface.CharacterToGlyphMap[CHAR_ZERO]];

			//缓存字符进紧高度
			advanceHeightWithZero = glyphTypeface.AdvanceHeights[glyphTypeface.CharacterToGlyphMap[CHAR_ZERO]];

			//缓存伪等宽字符进紧宽度
			advanceWidthWithColon = glyphTypeface.AdvanceWidths[glyphTypeface.CharacterToGlyphMap[CHAR_COLON]];
		}

		/// <summary>建立字形描略图。</summary>
		private GlyphRun BuildGlyphRun(String text)
		{
			Double fontSize = FontSize;

			// Cached metrics are in em units; multiplying by FontSize gives device-independent
			// units.
			Double advanceWidthWithZero = this.advanceWidthWithZero * fontSize;
			Double advanceHeightWithZero = this.advanceHeightWithZero * fontSize;
			Double advanceWidthWithColon = this.advanceWidthWithColon * fontSize;
			Double characterSpacing = CharacterSpacing;

			//垂直中线
			Double baseline = (advanceHeightWithZero + glyphTypeface.CapsHeight * fontSize) / 2.0;
			// Centres cap-height glyphs: with FontSize 100, advance height 1.0 em and caps height
			// 0.7 em, baseline = (100 + 70) / 2 = 85, leaving 15 above and below the glyphs.
			// Starting at x = characterSpacing puts one spacing before the first glyph.
			Point point = new Point(characterSpacing, baseline);

			//已绘制的总宽度
			Double width = 0;

			//一次性建立字形数组
			Int32 total = text.Length;
			UInt16[] textGlyphs = new UInt16[total];
			Double[] advanceWidths = new Double[total];

			IDictionary<Int32, UInt16> characterToGlyphMap = glyphTypeface.CharacterToGlyphMap;

			for (Int32 i = 0; i < total; i++)
			{
				Char ch = text[i];

				//取冒号或零的近似值作为进紧宽度

				UInt16 textGlyph = characterToGlyphMap[ch];
				// Example: a '0' advance of 0.5 em at FontSize 98 with spacing 9 gives 49 + 9 = 58
				// per digit.
				Double advanceWidth = (ch == CHAR_COLON ? advanceWidthWithColon : advanceWidthWithZero) + characterSpacing;

				textGlyphs[i] = textGlyph;
				advanceWidths[i] = advanceWidth;
				width += advanceWidth;
			}

			// Leading spacing plus every advance, each already carrying its trailing spacing; for
			// 05:07 that is 9 + four digit advances + one colon advance.
			Width = width + characterSpacing;
			Height = advanceHeightWithZero;

			// Bidi level 0 and isSideways false give plain left-to-right text at fontSize em size.
			return new GlyphRun(glyphTypeface, 0, false, fontSize, textGlyphs, point, advanceWidths, null, null, null, null, null, null);
		}

		#endregion
	}
}
