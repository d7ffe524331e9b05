<?xml version="1.0" encoding="UTF-8"?>
<!-- Stand-in for Office's OMML-to-MathML stylesheet (OfficeNN\OMML2MML.XSL), which these machines
     do not have. Our own small XSLT 1.0: it turns Office Math (m:) into MathML (mml:) for the
     elements below; outside math XSLT's built-in rules copy the text. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:m="http://schemas.openxmlformats.org/officeDocument/2006/math"
    xmlns:w="http://schemas.openxmlformats.org/wordprocessingml/2006/main"
    xmlns:mml="http://www.w3.org/1998/Math/MathML" exclude-result-prefixes="m w">
  <xsl:output method="xml" omit-xml-declaration="yes"/>

  <xsl:template match="m:oMath">
    <mml:math>
      <xsl:if test="parent::m:oMathPara">
        <xsl:attribute name="display">block</xsl:attribute>
      </xsl:if>
      <xsl:apply-templates/>
    </mml:math>
  </xsl:template>

  <!-- Properties give nothing. -->
  <xsl:template match="m:*[substring(local-name(), string-length(local-name()) - 1) = 'Pr'] | w:rPr"/>

  <xsl:template match="m:num | m:den | m:e | m:sup | m:sub | m:deg">
    <mml:mrow><xsl:apply-templates/></mml:mrow>
  </xsl:template>

  <xsl:template match="m:f">
    <mml:mfrac><xsl:apply-templates select="m:num"/><xsl:apply-templates select="m:den"/></mml:mfrac>
  </xsl:template>

  <xsl:template match="m:sSup">
    <mml:msup><xsl:apply-templates select="m:e"/><xsl:apply-templates select="m:sup"/></mml:msup>
  </xsl:template>

  <xsl:template match="m:sSub">
    <mml:msub><xsl:apply-templates select="m:e"/><xsl:apply-templates select="m:sub"/></mml:msub>
  </xsl:template>

  <xsl:template match="m:rad">
    <xsl:choose>
      <xsl:when test="normalize-space(m:deg)">
        <mml:mroot><xsl:apply-templates select="m:e"/><xsl:apply-templates select="m:deg"/></mml:mroot>
      </xsl:when>
      <xsl:otherwise>
        <mml:msqrt><xsl:apply-templates select="m:e"/></mml:msqrt>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="m:d">
    <mml:mrow>
      <mml:mo>
        <xsl:choose>
          <xsl:when test="m:dPr/m:begChr"><xsl:value-of select="m:dPr/m:begChr/@m:val"/></xsl:when>
          <xsl:otherwise>(</xsl:otherwise>
        </xsl:choose>
      </mml:mo>
      <xsl:apply-templates select="m:e"/>
      <mml:mo>
        <xsl:choose>
          <xsl:when test="m:dPr/m:endChr"><xsl:value-of select="m:dPr/m:endChr/@m:val"/></xsl:when>
          <xsl:otherwise>)</xsl:otherwise>
        </xsl:choose>
      </mml:mo>
    </mml:mrow>
  </xsl:template>

  <xsl:template match="m:r">
    <xsl:for-each select="m:t">
      <xsl:call-template name="tokens"><xsl:with-param name="s" select="string(.)"/></xsl:call-template>
    </xsl:for-each>
  </xsl:template>

  <!-- A run of digits (with a decimal point) is one mn, an operator or punctuation character an
       mo, any other non-space character an mi. $number holds the digits read so far. -->
  <xsl:template name="tokens">
    <xsl:param name="s"/>
    <xsl:param name="number"/>
    <xsl:variable name="c" select="substring($s, 1, 1)"/>
    <xsl:variable name="digits" select="'0123456789'"/>
    <xsl:choose>
      <xsl:when test="$c != '' and (contains($digits, $c) or $c = '.' and
                      ($number != '' or substring($s, 2, 1) != '' and contains($digits, substring($s, 2, 1))))">
        <xsl:call-template name="tokens">
          <xsl:with-param name="s" select="substring($s, 2)"/>
          <xsl:with-param name="number" select="concat($number, $c)"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:if test="$number != ''"><mml:mn><xsl:value-of select="$number"/></mml:mn></xsl:if>
        <xsl:if test="$c != ''">
          <xsl:choose>
            <xsl:when test="normalize-space($c) = ''"/>
            <xsl:when test="contains('+-=&lt;&gt;()[]{},./*!|:;?~^&amp;%−×÷±∓·≤≥≠≈≡→←⇒⇔∈∉⊂⊃∪∩∧∨¬∀∃∑∏∫∂∇', $c)">
              <mml:mo><xsl:value-of select="$c"/></mml:mo>
            </xsl:when>
            <xsl:otherwise><mml:mi><xsl:value-of select="$c"/></mml:mi></xsl:otherwise>
          </xsl:choose>
          <xsl:call-template name="tokens"><xsl:with-param name="s" select="substring($s, 2)"/></xsl:call-template>
        </xsl:if>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
