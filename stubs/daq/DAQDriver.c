/*
 * Stand-in for the DAQ device driver (DAQDriver.dll) and the USB device behind it, for machines
 * that have neither. It exports the entries that src/DAQDemo/DAQModule.cs declares.
 *
 * The device's inputs come from the text file named by DAQ_DEVICE, read by DAQ_Open, one item
 * a line:
 *   calib MODE CH GAIN OFFSET   calibration of ADC channel CH in ADC mode MODE
 *   adc CH V1 [V2 ...]          volts on ADC channel CH; a block read repeats V1..Vn
 *   dgt CH STATUS               status of digital channel CH
 *   cnt CH COUNT                falling edges counted by counter CH
 * The outputs (DAC, digital status, PWM) are printed on stderr, one line a call.
 * Every entry returns 0 for success, non-zero otherwise.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ADC_CHANNELS 14
#define DGT_CHANNELS 16
#define CNT_CHANNELS 2
#define DAC_CHANNELS 2
#define MAX_CALIBS 64

typedef struct {
    uint32_t mode, channel;
    double gain, offset;
} Calib;

static struct {
    int open;
    uint32_t adc_mode, adc_rate;
    Calib calibs[MAX_CALIBS];
    int n_calibs;
    uint32_t adc_on[ADC_CHANNELS];
    double *adc_volts[ADC_CHANNELS];
    int n_adc_volts[ADC_CHANNELS];
    uint32_t dgt_status[DGT_CHANNELS];
    uint32_t dgt_listed[DGT_CHANNELS];
    int n_dgt_listed;
    uint32_t cnt_on[CNT_CHANNELS];
    uint32_t cnt_counted[CNT_CHANNELS];
} dev;

static int bad(void *hdl) { return !dev.open || hdl != (void *)&dev; }

static void reset(void)
{
    for (int ch = 0; ch < ADC_CHANNELS; ++ch)
        free(dev.adc_volts[ch]);
    memset(&dev, 0, sizeof dev);
}

static void read_adc_line(char *rest)
{
    char *end;
    unsigned long ch = strtoul(rest, &end, 10);
    if (end == rest || ch >= ADC_CHANNELS)
        return;
    int n = 0;
    double *volts = NULL;
    for (double v = strtod(rest = end, &end); end != rest; v = strtod(rest = end, &end)) {
        volts = realloc(volts, (n + 1) * sizeof *volts);
        volts[n++] = v;
    }
    free(dev.adc_volts[ch]);
    dev.adc_volts[ch] = volts;
    dev.n_adc_volts[ch] = n;
}

static int load(const char *path)
{
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f)
        return 1;
    char line[4096], word[16];
    unsigned ch, value, mode;
    double gain, offset;
    int used;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "%15s%n", word, &used) != 1)
            continue;
        if (!strcmp(word, "adc"))
            read_adc_line(line + used);
        else if (!strcmp(word, "calib") && dev.n_calibs < MAX_CALIBS
                 && sscanf(line + used, "%u %u %lf %lf", &mode, &ch, &gain, &offset) == 4)
            dev.calibs[dev.n_calibs++] = (Calib){mode, ch, gain, offset};
        else if (!strcmp(word, "dgt") && sscanf(line + used, "%u %u", &ch, &value) == 2
                 && ch < DGT_CHANNELS && dev.n_dgt_listed < DGT_CHANNELS) {
            dev.dgt_status[ch] = value;
            dev.dgt_listed[dev.n_dgt_listed++] = ch;
        } else if (!strcmp(word, "cnt") && sscanf(line + used, "%u %u", &ch, &value) == 2
                   && ch < CNT_CHANNELS)
            dev.cnt_counted[ch] = value;
    }
    fclose(f);
    return 0;
}

uint32_t DAQ_Open(void **hdl)
{
    reset();
    if (load(getenv("DAQ_DEVICE")))
        return 1;
    dev.open = 1;
    *hdl = &dev;
    return 0;
}

uint32_t DAQ_Close(void *hdl)
{
    if (bad(hdl))
        return 1;
    reset();
    return 0;
}

uint32_t DAQ_SetADCMode(void *hdl, uint32_t mode)
{
    if (bad(hdl))
        return 1;
    dev.adc_mode = mode;
    return 0;
}

uint32_t DAQ_ReadCalibrator(void *hdl, uint32_t mode, uint32_t ch, double *gain, double *offset)
{
    if (bad(hdl) || ch >= ADC_CHANNELS)
        return 1;
    for (int i = 0; i < dev.n_calibs; ++i)
        if (dev.calibs[i].mode == mode && dev.calibs[i].channel == ch) {
            *gain = dev.calibs[i].gain;
            *offset = dev.calibs[i].offset;
            return 0;
        }
    return 1;
}

uint32_t DAQ_SetADCConf(void *hdl, uint32_t ch, uint32_t on, uint32_t range)
{
    (void)range;
    if (bad(hdl) || ch >= ADC_CHANNELS)
        return 1;
    dev.adc_on[ch] = on;
    return 0;
}

uint32_t DAQ_SetADCRate(void *hdl, uint32_t rate)
{
    if (bad(hdl))
        return 1;
    dev.adc_rate = rate;
    return 0;
}

uint32_t DAQ_SetCnterConf(void *hdl, uint32_t ch, uint32_t on)
{
    if (bad(hdl) || ch >= CNT_CHANNELS)
        return 1;
    dev.cnt_on[ch] = on;
    return 0;
}

static double adc_sample(uint32_t ch, uint32_t i)
{
    return dev.n_adc_volts[ch] ? dev.adc_volts[ch][i % dev.n_adc_volts[ch]] : 0.0;
}

uint32_t DAQ_ReadADC(void *hdl, uint32_t ch, double *volt)
{
    if (bad(hdl) || ch >= ADC_CHANNELS)
        return 1;
    *volt = adc_sample(ch, 0);
    return 0;
}

uint32_t DAQ_ReadADCEx(void *hdl, uint32_t ch, uint32_t trigger, uint32_t count, uint32_t interval,
                       uint32_t *out_count, double *volts)
{
    (void)trigger;
    (void)interval;
    if (bad(hdl) || ch >= ADC_CHANNELS)
        return 1;
    for (uint32_t i = 0; i < count; ++i)
        volts[i] = adc_sample(ch, i);
    *out_count = count;
    return 0;
}

uint32_t DAQ_ReadADCs(void *hdl, uint32_t *indexes, double *volts)
{
    if (bad(hdl))
        return 1;
    indexes[0] = 0;
    for (uint32_t ch = 0; ch < ADC_CHANNELS; ++ch)
        if (dev.adc_on[ch]) {
            volts[indexes[0]] = adc_sample(ch, 0);
            indexes[++indexes[0]] = ch;
        }
    return 0;
}

uint32_t DAQ_ReadDgt(void *hdl, uint32_t ch, uint32_t *status)
{
    if (bad(hdl) || ch >= DGT_CHANNELS)
        return 1;
    *status = dev.dgt_status[ch];
    return 0;
}

uint32_t DAQ_ReadDgts(void *hdl, uint32_t *indexes, uint32_t *statuses)
{
    if (bad(hdl))
        return 1;
    indexes[0] = dev.n_dgt_listed;
    for (int i = 0; i < dev.n_dgt_listed; ++i) {
        indexes[i + 1] = dev.dgt_listed[i];
        statuses[i] = dev.dgt_status[dev.dgt_listed[i]];
    }
    return 0;
}

uint32_t DAQ_ReadCnter(void *hdl, uint32_t ch, uint32_t *counted)
{
    if (bad(hdl) || ch >= CNT_CHANNELS)
        return 1;
    *counted = dev.cnt_counted[ch];
    return 0;
}

uint32_t DAQ_ReadCnters(void *hdl, uint32_t *indexes, uint32_t *counteds)
{
    if (bad(hdl))
        return 1;
    indexes[0] = 0;
    for (uint32_t ch = 0; ch < CNT_CHANNELS; ++ch)
        if (dev.cnt_on[ch]) {
            counteds[indexes[0]] = dev.cnt_counted[ch];
            indexes[++indexes[0]] = ch;
        }
    return 0;
}

uint32_t DAQ_ReadAll(void *hdl, uint32_t *adc_indexes, double *volts, uint32_t *dgt_indexes,
                     uint32_t *statuses, uint32_t *cnt_indexes, uint32_t *counteds)
{
    return DAQ_ReadADCs(hdl, adc_indexes, volts) || DAQ_ReadDgts(hdl, dgt_indexes, statuses)
           || DAQ_ReadCnters(hdl, cnt_indexes, counteds);
}

uint32_t DAQ_WriteDACVolt(void *hdl, uint32_t ch, uint32_t value)
{
    if (bad(hdl) || ch >= DAC_CHANNELS)
        return 1;
    fprintf(stderr, "DAQ_WriteDACVolt: channel %u, value %u\n", ch, value);
    return 0;
}

uint32_t DAQ_WriteDACWave(void *hdl, uint32_t ch, uint32_t interval, uint32_t wave)
{
    if (bad(hdl) || ch >= DAC_CHANNELS)
        return 1;
    fprintf(stderr, "DAQ_WriteDACWave: channel %u, interval %u, wave %u\n", ch, interval, wave);
    return 0;
}

uint32_t DAQ_WriteDgtStatus(void *hdl, uint32_t ch, uint32_t status)
{
    if (bad(hdl) || ch >= DGT_CHANNELS)
        return 1;
    dev.dgt_status[ch] = status;
    fprintf(stderr, "DAQ_WriteDgtStatus: channel %u, status %u\n", ch, status);
    return 0;
}

uint32_t DAQ_WriteDgtPWM(void *hdl, uint32_t ch, uint32_t interval, uint32_t duty_ratio)
{
    if (bad(hdl) || ch >= DGT_CHANNELS)
        return 1;
    fprintf(stderr, "DAQ_WriteDgtPWM: channel %u, interval %u, duty ratio %u\n", ch, interval,
            duty_ratio);
    return 0;
}
