// The signature pad's client side: drawing with the mouse or a finger on the canvas. The strokes
// are kept as JSON in the hidden input, a list of segments in canvas pixels,
// [{"mx":20,"my":33,"lx":21,"ly":35}, ...], which is what PxUtils.SigToImage draws, and
// hasSignature turns "true" once something is drawn. The server sets the pen (setPen), the
// guide line (setLineValues) and the elements (setElementsId) through startup scripts.
var sigPad = { pen: '#000000', width: 2, line: null, segments: [], last: null };

function setPen(color, width) {
    sigPad.pen = color;
    sigPad.width = parseInt(width, 10);
}

function setLineValues(color, thickness, originX, originY, endX, endY) {
    sigPad.line = { color: color, thickness: thickness, x1: originX, y1: originY, x2: endX, y2: endY };
}

function setElementsId(canvasId, inputId, hasSignatureId) {
    var canvas = document.getElementById(canvasId);
    sigPad.canvas = canvas;
    sigPad.input = document.getElementById(inputId);
    sigPad.hasSignature = document.getElementById(hasSignatureId);
    // The pad may sit on a hidden page, so its size comes from its style, not its layout.
    canvas.width = parseInt(canvas.style.width, 10);
    canvas.height = parseInt(canvas.style.height, 10);
    try {
        sigPad.segments = JSON.parse(sigPad.input.value) || [];
    } catch (e) {
        sigPad.segments = [];
    }
    redrawSignature();

    canvas.addEventListener('mousedown', function (e) { startStroke(e); });
    canvas.addEventListener('mousemove', function (e) { if (e.buttons & 1) moveStroke(e); });
    document.addEventListener('mouseup', function () { sigPad.last = null; });
    canvas.addEventListener('touchstart', function (e) { e.preventDefault(); startStroke(e.touches[0]); });
    canvas.addEventListener('touchmove', function (e) { e.preventDefault(); moveStroke(e.touches[0]); });
    canvas.addEventListener('touchend', function () { sigPad.last = null; });
}

function canvasPoint(e) {
    var box = sigPad.canvas.getBoundingClientRect();
    return { x: Math.round(e.clientX - box.left), y: Math.round(e.clientY - box.top) };
}

function startStroke(e) {
    sigPad.last = canvasPoint(e);
}

function moveStroke(e) {
    if (!sigPad.last) return;
    var p = canvasPoint(e);
    var segment = { mx: sigPad.last.x, my: sigPad.last.y, lx: p.x, ly: p.y };
    sigPad.segments.push(segment);
    drawSegment(segment);
    sigPad.last = p;
    sigPad.input.value = JSON.stringify(sigPad.segments);
    sigPad.hasSignature.value = 'true';
}

function drawSegment(s) {
    var ctx = sigPad.canvas.getContext('2d');
    ctx.strokeStyle = sigPad.pen;
    ctx.lineWidth = sigPad.width;
    ctx.lineCap = 'round';
    ctx.beginPath();
    ctx.moveTo(s.mx, s.my);
    ctx.lineTo(s.lx, s.ly);
    ctx.stroke();
}

function redrawSignature() {
    var ctx = sigPad.canvas.getContext('2d');
    ctx.clearRect(0, 0, sigPad.canvas.width, sigPad.canvas.height);
    var line = sigPad.line;
    if (line) {
        ctx.strokeStyle = line.color;
        ctx.lineWidth = line.thickness;
        ctx.beginPath();
        ctx.moveTo(line.x1, line.y1);
        ctx.lineTo(line.x2, line.y2);
        ctx.stroke();
    }
    for (var i = 0; i < sigPad.segments.length; i++) {
        drawSegment(sigPad.segments[i]);
    }
}

function clearSignature() {
    sigPad.segments = [];
    sigPad.input.value = '';
    sigPad.hasSignature.value = 'false';
    redrawSignature();
}
